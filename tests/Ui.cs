using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace konnektor.Tests
{
    /// <summary>
    /// Opens and closes the program's window in a test, pumps its messages and answers its modal
    /// boxes from a WinForms timer, as a user would.
    /// </summary>
    static class Ui
    {
        [ThreadStatic]
        static System.Windows.Forms.Timer answerer;
        /// <summary>The texts of the message boxes answered so far.</summary>
        public static readonly List<string> Boxes = new List<string>();
        /// <summary>How the next folder dialog is answered: OK when true, else Cancel.</summary>
        public static bool Accept;
        static readonly List<Form> answered = new List<Form>();

        public static Form1 Open()
        {
            if (answerer == null)
            {
                answerer = new System.Windows.Forms.Timer();
                answerer.Interval = 100;
                answerer.Tick += answer;
                answerer.Start();
            }
            Form1 form = new Form1();
            form.Show();
            return form;
        }

        static void answer(object sender, EventArgs e)
        {
            // A box opened inside another's modal loop must close first, so the newest is answered.
            Form top = null;
            foreach (Form box in Application.OpenForms)
                if (box.Visible && (box.GetType().Name == "MessageBoxForm" || box.GetType().Name == "DialogForm"))
                    top = box;
            if (top == null)
                return;
            if (top.GetType().Name == "DialogForm")
                top.DialogResult = Accept ? DialogResult.OK : DialogResult.Cancel;
            else
            {
                // A box stays open until its close comes back through the X server, which may take
                // longer than a tick: it is closed again but counted once.
                if (!answered.Contains(top))
                {
                    answered.Add(top);
                    Boxes.Add((string)top.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(top));
                }
                top.BeginInvoke(new MethodInvoker(top.Close));
            }
        }

        public static bool Until(Func<bool> done, int seconds = 10)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.Now > end)
                    return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)typeof(Form1).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>Calls one of the form's own handlers, as a click or a key does.</summary>
        public static void Call(Form1 form, string handler, EventArgs e)
        {
            typeof(Form1).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { form, e });
        }

        public static bool Shows(Form1 form, string panel)
        {
            return Field<Panel>(form, panel).Visible;
        }

        /// <summary>Types the address and clicks Connect, or presses Enter in the address box.</summary>
        public static void Connect(Form1 form, string address, bool byEnter = false)
        {
            Field<TextBox>(form, "tAddress").Text = address;
            if (byEnter)
                Call(form, "tAddress_KeyDown", new KeyEventArgs(Keys.Return));
            else
                Call(form, "bConnect_Click", EventArgs.Empty);
        }

        /// <summary>Opens a listening window and a second one that connects to it by address.</summary>
        public static Form1[] Pair(bool byEnter = false)
        {
            Form1 listening = Open();
            Form1 connecting = Open();
            Connect(connecting, Utilities.GetIPAddress().ToString(), byEnter);
            Until(() => Shows(listening, "pnlConnected") && Shows(connecting, "pnlConnected"));
            return new Form1[] { listening, connecting };
        }

        /// <summary>Connects a plain socket to the listening window and waits until it is accepted.</summary>
        public static Socket Peer(Form1 form)
        {
            Socket peer = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            peer.Connect(Utilities.GetIPAddress(), 6581);
            Until(() => Shows(form, "pnlConnected"));
            return peer;
        }

        /// <summary>The next message but a ping that the plain socket gets while the windows run.</summary>
        public static Message Next(Socket peer, int seconds = 5)
        {
            Message message = null;
            Until(() => (message = Messaging.Receive(peer, 100)) != null && message.Type != MessageType.Ping, seconds);
            return message;
        }

        public static bool Listens()
        {
            try
            {
                using (TcpClient client = new TcpClient())
                    client.Connect(Utilities.GetIPAddress(), 6581);
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public static string NewFolder()
        {
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
            System.IO.Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Closes the windows and frees their port and link, as the end of the process does.</summary>
        public static void Close(params Form1[] forms)
        {
            foreach (Form1 form in forms)
            {
                form.Close();
                // A window whose close Mono ignored keeps ticking, and would listen again.
                Field<System.Windows.Forms.Timer>(form, "tCheckConnection").Stop();
                Field<System.Windows.Forms.Timer>(form, "tCheckListener").Stop();
                Field<TcpListener>(form, "listener").Stop();
                Socket connection = Field<Socket>(form, "connection");
                if (connection != null)
                    connection.Close();
            }
        }
    }
}
