using System;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using konnektor;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace konnektor.Tests
{
    /// <summary>
    /// Opens and closes the program's window in a test, pumps its messages and answers its modal
    /// boxes from a WinForms timer, as a user would.
    /// </summary>
    static class Ui
    {
        static System.Windows.Forms.Timer answerer;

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
            foreach (Form box in Application.OpenForms)
                if (box.GetType().Name == "MessageBoxForm")
                {
                    box.Close();
                    return;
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

        /// <summary>Closes the window and frees its port and link, as the end of the process does.</summary>
        public static void Close(Form1 form)
        {
            form.Close();
            Field<TcpListener>(form, "listener").Stop();
            Socket connection = Field<Socket>(form, "connection");
            if (connection != null)
                connection.Close();
        }
    }
}
