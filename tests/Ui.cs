/*
 * Test support that makes Windows Forms usable under an X server. A static constructor holds an X
 * display connection, puts a recording xdg-open first on PATH, and starts one STA message-loop
 * thread. Run marshals each test onto that thread and rethrows its failure on the caller, and Pump
 * keeps the loop turning until a condition holds. Input helpers either call protected Control
 * handlers by reflection or send real pointer and key events through xdotool. TempTree builds a
 * throwaway folder tree that includes an .eml and an Outlook .msg file. Explorer<T> shows the
 * control in a form and records the paths and menu states it reports.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using OpenMcdf;
using Xunit;
using Zaltenor.Forms;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zaltenor.Forms.Tests
{
    /// <summary>
    /// Runs every test on one Windows Forms thread, and drives controls as a user would.
    /// </summary>
    static class Ui
    {
        /// <summary>
        /// Created on the UI thread, so Invoke on it runs a delegate on that thread.
        /// </summary>
        private static readonly Control _marshal;
        /// <summary>
        /// The file the fake xdg-open appends to, one argument per line.
        /// </summary>
        private static readonly string _openedLog;

        /// <summary>
        /// With a null name, Xlib opens the display named by DISPLAY. The returned connection is
        /// never closed, which keeps it open for the whole run.
        /// </summary>
        [DllImport("libX11.so.6")]
        private static extern IntPtr XOpenDisplay(IntPtr name);

        static Ui()
        {
            // Xvfb resets when its last client leaves, and a connection made meanwhile fails (as
            // Windows Forms' own can, right after a short-lived one at start): one is held for the run.
            while (XOpenDisplay(IntPtr.Zero) == IntPtr.Zero)
                Thread.Sleep(50);
            // A fake xdg-open first on PATH records what the library hands to the desktop.
            string bin = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ztf-bin-" + Process.GetCurrentProcess().Id)).FullName;
            _openedLog = Path.Combine(bin, "opened.log");
            // The script appends only its first argument, as one line per call, to the log path
            // quoted inside it.
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\nprintf '%s\\n' \"$1\" >> '" + _openedLog + "'\n");
            // Waiting for chmod ensures the script is executable before any test can call it.
            Process.Start("chmod", "+x " + Path.Combine(bin, "xdg-open")).WaitForExit();
            Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));

            // The constructor blocks on this until the marshal control exists, because Run must
            // not call Invoke before it does.
            ManualResetEvent ready = new ManualResetEvent(false);
            Control marshal = null;
            Thread thread = new Thread(() =>
            {
                marshal = new Control();
                marshal.CreateControl();
                ready.Set();
                // A message loop with no main form runs until the process ends. The thread is a
                // background thread, so it does not keep the test process alive.
                Application.Run();
            });
            thread.IsBackground = true;
            // Windows Forms expects its UI thread to be single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            _marshal = marshal;
        }

        /// <summary>
        /// Invoke blocks until the test finishes. The exception is captured inside and rethrown
        /// here, so an assert failure reaches xUnit with its original stack trace.
        /// </summary>
        public static void Run(Action test)
        {
            ExceptionDispatchInfo failure = null;
            _marshal.Invoke((Action)(() =>
            {
                try { test(); }
                catch (Exception ex) { failure = ExceptionDispatchInfo.Capture(ex); }
            }));
            failure?.Throw();
        }

        /// <summary>
        /// Runs on the UI thread, so DoEvents lets pending messages, timers and input be handled
        /// between checks. A condition already true returns at once, and one still false after
        /// 15000 ms fails the test.
        /// </summary>
        public static void Pump(Func<bool> until, string what)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!until())
            {
                Assert.True(watch.ElapsedMilliseconds < 15000, "timed out waiting for " + what);
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        public static void Wait(int ms)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Passes the given time while still pumping messages, unlike Thread.Sleep.
            Pump(() => watch.ElapsedMilliseconds >= ms, "time");
        }

        /// <summary>The paths handed to xdg-open since the last call, once there are at least count.</summary>
        public static string[] Opened(int count)
        {
            // A missing log counts as no lines, so Opened(0) returns without waiting.
            Func<string[]> read = () => File.Exists(_openedLog) ? File.ReadAllLines(_openedLog) : new string[0];
            Pump(() => read().Length >= count, "xdg-open");
            // The log is read again because more lines may have arrived, so the result can hold
            // more than count paths.
            string[] lines = read();
            File.Delete(_openedLog);
            return lines;
        }

        public static void Raise(Control c, string handler, EventArgs e)
        {
            // The method is looked up on Control and invoked as a virtual call, so TreeList's own
            // override of OnMouseDown, OnKeyUp and the rest is the one that runs.
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
        }

        public static Point Center(TreeListNode node)
        {
            // EnsureVisible scrolls first, so Bounds lie inside the tree's client area. For
            // example, bounds (10, 40, 200, 18) give the centre (110, 49).
            node.EnsureVisible();
            Rectangle r = node.Bounds;
            return new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
        }

        /// <summary>
        /// Skips the X server: only OnMouseClick runs, with no mouse-down, mouse-up or focus change
        /// before it.
        /// </summary>
        public static void Click(TreeListNode node, MouseButtons button)
        {
            Point p = Center(node);
            Raise(node.TreeList, "OnMouseClick", new MouseEventArgs(button, 1, p.X, p.Y, 0));
        }

        /// <summary>A left click on the node through the X server, as a user gives it; with ctrl, Ctrl is held.</summary>
        public static void Click(TreeListNode node, bool ctrl)
        {
            TreeList tree = node.TreeList;
            // xdotool moves the pointer in screen coordinates, so the client point is converted
            // first.
            Point p = tree.PointToScreen(Center(node));
            bool up = false;
            // Set by the tree's MouseUp, this tells the click step that the click has been taken
            // from the queue. It is detached again once the click is done.
            MouseEventHandler onUp = (s, e) => up = true;
            tree.MouseUp += onUp;
            // The form is activated so that the X events are delivered to it.
            tree.FindForm().Activate();
            // Mono reads the modifiers when it takes an event from the X queue, so each step is pumped.
            Xdotool("mousemove " + p.X + " " + p.Y + (ctrl ? " keydown ctrl" : ""), () => Control.ModifierKeys == (ctrl ? Keys.Control : Keys.None));
            Xdotool("click 1", () => up);
            Xdotool("keyup ctrl", () => Control.ModifierKeys == Keys.None);
            tree.MouseUp -= onUp;
        }

        private static void Xdotool(string args, Func<bool> until)
        {
            // Waiting for xdotool to exit only means the events are queued, so Pump runs until
            // they are handled.
            Process.Start("xdotool", args).WaitForExit();
            Pump(until, "xdotool " + args);
        }

        public static void Key(TreeList tree, Keys key)
        {
            // Only key-up is raised, which is the point where the tree reacts to Return, Delete,
            // F2, Apps and Escape in these tests.
            Raise(tree, "OnKeyUp", new KeyEventArgs(key));
        }

        public static TreeListNode Child(TreeListNode parent, string text)
        {
            // Throws if no direct child has exactly that text.
            return parent.Nodes.First(n => n.Text == text);
        }

        public static string[] Texts(TreeListNode parent)
        {
            return parent.Nodes.Select(n => n.Text).ToArray();
        }

        /// <summary>Reads and closes the message box that the action shows.</summary>
        public static string MessageBoxText(Action show)
        {
            string text = null;
            // The timer ticks on the UI thread, and show's modal loop keeps pumping, so the box
            // can be found while show is still blocked.
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += delegate
                {
                    // The box is found by the type name MessageBoxForm and read through the
                    // non-public field msgbox_text. If no box ever appears, the result is null.
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                    if (box != null)
                    {
                        timer.Stop();
                        text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                        box.Close();
                    }
                };
                timer.Start();
                show();
            }
            return text;
        }
    }

    /// <summary>
    /// A folder tree on disk: alpha/{inner/, a.txt}, beta/, b.txt, mail.eml, mail.msg.
    /// </summary>
    sealed class TempTree : IDisposable
    {
        /// <summary>
        /// A GUID in N format makes each tree's folder name unique under the temp directory.
        /// </summary>
        public readonly string Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ztf-" + Guid.NewGuid().ToString("N"))).FullName;

        public TempTree()
        {
            // Creating alpha/inner creates alpha as well.
            Directory.CreateDirectory(P("alpha", "inner"));
            Directory.CreateDirectory(P("beta"));
            File.WriteAllText(P("alpha", "a.txt"), "a");
            File.WriteAllText(P("b.txt"), "b");
            // The headers are separated by CRLF, and a blank line sets them off from the body.
            File.WriteAllText(P("mail.eml"), "From: Ann Sender <ann@example.org>\r\nTo: bob@example.org\r\nSubject: Hello eml\r\n" +
                "Date: Mon, 14 Dec 2026 10:00:00 +0000\r\nContent-Type: text/plain\r\n\r\nThe eml body.\r\n");
            WriteMsg(P("mail.msg"));
        }

        public string P(params string[] parts)
        {
            // With no parts this returns Root itself, which is why Go() selects the tree's root
            // folder.
            return Path.Combine(new[] { Root }.Concat(parts).ToArray());
        }

        /// <summary>An Outlook message: subject, sender, body and one recipient, as MAPI property streams.</summary>
        private static void WriteMsg(string path)
        {
            // A version 3 compound file, with each property as its own stream.
            using (RootStorage root = RootStorage.Create(path, OpenMcdf.Version.V3, StorageModeFlags.None))
            {
                Text(root, "001A", "IPM.Note");
                Text(root, "0037", "Hello msg");
                Text(root, "1000", "The msg body.");
                Text(root, "0C1A", "Carl Sender");
                Text(root, "0C1F", "carl@example.org");
                Text(root, "0C1E", "SMTP");
                Write(root, "__properties_version1.0", new byte[32]);
                Storage recipient = root.CreateStorage("__recip_version1.0_#00000000");
                Text(recipient, "3001", "Dora");
                Text(recipient, "39FE", "dora@example.org");
                // An 8-byte header followed by one 16-byte entry, with the tag at offset 8 and the
                // value at offset 16.
                byte[] props = new byte[8 + 16];
                BitConverter.GetBytes(0x0C150003).CopyTo(props, 8); // PR_RECIPIENT_TYPE: To
                BitConverter.GetBytes(1).CopyTo(props, 16);
                Write(recipient, "__properties_version1.0", props);
            }
        }

        private static void Text(Storage storage, string tag, string value)
        {
            // Each stream is named __substg1.0_, then the tag, then 001F, and Encoding.Unicode
            // stores the value as UTF-16 little-endian without a byte order mark.
            Write(storage, "__substg1.0_" + tag + "001F", Encoding.Unicode.GetBytes(value));
        }

        private static void Write(Storage storage, string name, byte[] data)
        {
            using (CfbStream stream = storage.CreateStream(name))
                stream.Write(data, 0, data.Length);
        }

        public void Dispose()
        {
            // Removes the whole tree, recursively, including any changes a test made.
            Directory.Delete(Root, true);
        }
    }

    /// <summary>
    /// A shown form hosting the explorer control, as the example does, with what it reports.
    /// </summary>
    sealed class Explorer<T> : IDisposable where T : FolderTreeControlBase, new()
    {
        public readonly TempTree Disk = new TempTree();
        public readonly Form Form = new Form { Width = 500, Height = 900 };
        public readonly BaseExplorerTreeControl<T> Control = new BaseExplorerTreeControl<T> { Dock = DockStyle.Fill };
        public readonly List<string> Paths = new List<string>();
        /// <summary>The menu's link visibility at each popup, as 0 and 1, or "cancel".</summary>
        public readonly List<string> Menus = new List<string>();

        public Explorer()
        {
            Control.PathSelected += (s, e) => Paths.Add(e.Path);
            // Records "cancel" if an earlier handler already cancelled the popup. Otherwise it
            // records one digit per link, so visible, hidden, visible gives "101".
            Control.Menu.BeforePopup += (s, e) => Menus.Add(e.Cancel ? "cancel" : string.Concat(Control.Menu.ItemLinks.Select(l => l.Visible ? "1" : "0")));
            Form.Controls.Add(Control);
            Form.Show();
            // Blocks, pumping messages, until the tree has a first node and that node is expanded,
            // so every test starts from a loaded root.
            Ui.Pump(() => Root != null && Root.Expanded, "the root to expand");
        }

        public TreeList Tree => Control.FolderTree.Tree.TreeList;
        public TreeListNode Root => Tree.Nodes.Count > 0 ? (TreeListNode)Tree.Nodes[0] : null;

        /// <summary>
        /// Sets the folder and pumps until the control reports it back, then returns the node the
        /// tree has focused. For example, Go("alpha") returns the alpha node under the root.
        /// </summary>
        public TreeListNode Go(params string[] parts)
        {
            string path = Disk.P(parts);
            Control.SelectedFolder = path;
            Ui.Pump(() => Control.SelectedFolder == path, path);
            return Tree.FocusedNode;
        }

        public void Dispose()
        {
            // The form is disposed first, so the control goes away before its folders are deleted.
            Form.Dispose();
            Disk.Dispose();
        }
    }
}
