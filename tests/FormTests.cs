/*
 * Drives the program's window through the Ui helper, by user actions and by a plain socket that
 * plays the peer. Each test opens one or two windows on port 6581 and acts through the form's
 * handlers, called by reflection via Ui.Call and drop. It then polls with Ui.Until until panels,
 * answered boxes or written files match what is expected. Socket peers read replies through
 * Ui.Next, which skips pings, and send request bodies built by the form's own private serializers
 * through body. Every test closes its windows in a finally block, so a failed assertion does not
 * leave the port or a link held for the next test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace konnektor.Tests
{
    public class FormTests
    {
        /// <summary>
        /// Runs once through the Connect button and once through Enter in the address box; Ui.Pair
        /// has already waited up to ten seconds for both panels, so the assertion checks the state
        /// reached.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ConnectButtonOrEnterConnectsBothSides(bool byEnter)
        {
            Form1[] pair = Ui.Pair(byEnter);
            try
            {
                Assert.True(Ui.Shows(pair[0], "pnlConnected") && Ui.Shows(pair[1], "pnlConnected"));
            }
            finally
            {
                Ui.Close(pair);
            }
        }

        [Fact]
        public void BadAddressesShowTheirBoxAndTheConnectPanel()
        {
            Form1 listening = Ui.Open();
            Form1 form = Ui.Open();
            try
            {
                // Once the first window has a peer it stops listening, and nothing answers there.
                using (Socket peer = Ui.Peer(listening))
                {
                    // Boxes is shared by all tests, so it is cleared here to make the counts below
                    // start from zero.
                    Ui.Boxes.Clear();
                    Ui.Connect(form, "not an address");
                    Assert.True(Ui.Until(() => Ui.Boxes.Count == 1));
                    Assert.StartsWith("The address is not valid", Ui.Boxes[0]);
                    // A rejected address must leave the form without a connection socket.
                    Assert.Null(Ui.Field<Socket>(form, "connection"));

                    // A well-formed address with nothing listening gives a second, different box
                    // and returns the form to its connect panel.
                    Ui.Connect(form, Utilities.GetIPAddress().ToString());
                    Assert.True(Ui.Until(() => Ui.Boxes.Count == 2 && Ui.Shows(form, "pnlConnect")));
                    Assert.StartsWith("There is no one at that address", Ui.Boxes[1]);
                }
            }
            finally
            {
                Ui.Close(form, listening);
            }
        }

        [Fact]
        public void CancelWhileConnectingAbandonsTheAttempt()
        {
            // A listener whose one-place queue is full drops the next attempt, which stays pending.
            using (Socket busy = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            using (TcpClient queued = new TcpClient())
            {
                // The test holds the program's port itself, so the form's attempt to connect to
                // the local address lands on this socket.
                busy.Bind(new System.Net.IPEndPoint(Utilities.GetIPAddress(), 6581));
                busy.Listen(0);
                // This client takes the one place in the queue, so the form's attempt below cannot
                // complete.
                queued.Connect(Utilities.GetIPAddress(), 6581);
                Form1 form = Ui.Open();
                try
                {
                    Ui.Boxes.Clear();
                    Ui.Connect(form, Utilities.GetIPAddress().ToString());
                    // The connecting panel shows at once, while the attempt is still pending.
                    Assert.True(Ui.Shows(form, "pnlConnecting"));
                    Ui.Call(form, "bCancel_Click", EventArgs.Empty);
                    Assert.True(Ui.Shows(form, "pnlConnect"));

                    // Once the queue has room the attempt would go through, were it still alive.
                    busy.Accept().Close();
                    // A condition that never holds turns Until into four seconds of message
                    // pumping, giving a surviving attempt time to complete or to show a box.
                    Ui.Until(() => false, 4);
                    Assert.True(Ui.Shows(form, "pnlConnect"));
                    Assert.Empty(Ui.Boxes);
                }
                finally
                {
                    Ui.Close(form);
                }
            }
        }

        /// <summary>
        /// A plain socket is accepted on the form's port; the form must then show its connected
        /// panel and leave nothing listening, so Ui.Listens fails to connect.
        /// </summary>
        [Fact]
        public void AcceptedConnectionShowsConnectedAndStopsListening()
        {
            Form1 form = Ui.Open();
            try
            {
                using (Socket peer = Ui.Peer(form))
                {
                    Assert.True(Ui.Shows(form, "pnlConnected"));
                    Assert.False(Ui.Listens());
                }
            }
            finally
            {
                Ui.Close(form);
            }
        }

        [Fact]
        public void DroppedFileArrivesInTheChosenFolderAndTheTrialEndsIt()
        {
            string folder = Ui.NewFolder();
            string source = Ui.NewFolder();
            // The file is larger than the 500,000-byte blocks asserted for the large file below,
            // so its transfer spans several blocks; seed 1 makes the contents repeatable.
            byte[] bytes = new byte[1200000];
            new Random(1).NextBytes(bytes);
            File.WriteAllBytes(Path.Combine(source, "first.bin"), bytes);
            File.WriteAllBytes(Path.Combine(source, "second.bin"), bytes);
            Form1[] pair = Ui.Pair();
            try
            {
                // pair[0] is the listening window and the receiver here; its folder dialog is
                // answered OK with this path because Accept is true.
                Ui.Field<FolderBrowserDialog>(pair[0], "fileDestinationDialog").SelectedPath = folder;
                Ui.Accept = true;
                Ui.Boxes.Clear();
                drop(pair[1], Path.Combine(source, "first.bin"), Path.Combine(source, "second.bin"));
                // In one process Mono ignores a close while the other window's demo box is open, so
                // the receiving side's close is checked with a plain peer below.
                Assert.True(Ui.Until(() => pair[1].IsDisposed && Ui.Boxes.Count == 2, 30));
                // The first file must arrive byte for byte, and the single file in the folder
                // shows the second was never written.
                Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(folder, "first.bin")));
                Assert.Single(Directory.GetFiles(folder));
                // Both answered boxes must be the demo text.
                Assert.All(Ui.Boxes, text => Assert.StartsWith("This is a demo version", text));
            }
            finally
            {
                Ui.Close(pair);
            }
        }

        [Fact]
        public void ReceiverWritesOnlyAnnouncedFilesAndClosesAtTheEnd()
        {
            string folder = Ui.NewFolder();
            Form1 form = Ui.Open();
            try
            {
                using (Socket peer = Ui.Peer(form))
                {
                    Ui.Field<FolderBrowserDialog>(form, "fileDestinationDialog").SelectedPath = folder;
                    Ui.Accept = true;
                    // Announces one file, a.bin, of size 0, using the form's own list serializer,
                    // and expects acceptance once the folder dialog is answered OK.
                    Messaging.Send(new Message(MessageType.FileSendRequest, body("serializeFileList", new Dictionary<string, long> { { "a.bin", 0 } })), peer);
                    Assert.Equal(MessageType.FileSendAccept, Ui.Next(peer).Type);

                    // The first name was never announced: only the second is answered and written.
                    Messaging.Send(new Message(MessageType.BlockStartRequest, body("serializeName", "b.bin")), peer);
                    Messaging.Send(new Message(MessageType.BlockStartRequest, body("serializeName", "a.bin")), peer);
                    Assert.Equal(MessageType.BlockStartAccept, Ui.Next(peer).Type);
                    // After SendingEnded the form must say Disconnecting and dispose itself,
                    // leaving only the announced file in the folder.
                    Messaging.Send(new Message(MessageType.SendingEnded), peer);
                    Assert.Equal(MessageType.Disconnecting, Ui.Next(peer).Type);
                    Assert.True(form.IsDisposed);
                    Assert.Equal(new[] { Path.Combine(folder, "a.bin") }, Directory.GetFiles(folder));
                }
            }
            finally
            {
                Ui.Close(form);
            }
        }

        [Fact]
        public void RefusedTransferWritesNothingAndBothStayConnected()
        {
            string folder = Ui.NewFolder();
            string file = Path.Combine(Ui.NewFolder(), "file.bin");
            File.WriteAllBytes(file, new byte[10]);
            Form1[] pair = Ui.Pair();
            try
            {
                Ui.Field<FolderBrowserDialog>(pair[0], "fileDestinationDialog").SelectedPath = folder;
                // The receiver's folder dialog is answered Cancel, which refuses the offer.
                Ui.Accept = false;
                // A folder is no file: nothing is offered.
                drop(pair[1], folder);
                Assert.True(Ui.Shows(pair[1], "pnlConnected"));
                drop(pair[1], file);
                // A real file switches the sender to its transfer panel before any answer arrives.
                Assert.True(Ui.Shows(pair[1], "pnlTransfer"));
                // After the refusal the sender goes back to its connected panel, and the receiver
                // never left it.
                Assert.True(Ui.Until(() => Ui.Shows(pair[1], "pnlConnected")));
                Assert.True(Ui.Shows(pair[0], "pnlConnected"));
                Assert.Empty(Directory.GetFiles(folder));
            }
            finally
            {
                Ui.Close(pair);
            }
        }

        [Fact]
        public void FileOfMoreThanTwoGigabytesGoesOutInFullBlocks()
        {
            string file = Path.Combine(Ui.NewFolder(), "large.bin");
            using (FileStream stream = File.Create(file))
                stream.SetLength(int.MaxValue + 1001L);
            Form1 form = Ui.Open();
            try
            {
                using (Socket peer = Ui.Peer(form))
                {
                    drop(form, file);
                    Assert.Equal(MessageType.FileSendRequest, Ui.Next(peer).Type);
                    Messaging.Send(new Message(MessageType.FileSendAccept), peer);
                    // The peer accepts the list and the first block start, then expects data.
                    Assert.Equal(MessageType.BlockStartRequest, Ui.Next(peer).Type);
                    Messaging.Send(new Message(MessageType.BlockStartAccept), peer);
                    // Each BlockReceived is followed by a further 500,000-byte block, so the first
                    // two blocks of this file are full size.
                    Assert.Equal(500000, Ui.Next(peer).GetData().Length);
                    Messaging.Send(new Message(MessageType.BlockReceived), peer);
                    Assert.Equal(500000, Ui.Next(peer).GetData().Length);
                }
            }
            finally
            {
                Ui.Close(form);
                // The file is deleted after the window is closed.
                File.Delete(file);
            }
        }

        [Fact]
        public void PingsKeepAnIdleLinkUp()
        {
            Form1[] pair = Ui.Pair();
            try
            {
                // Longer than the 35 empty ticks of half a second after which a silent peer goes.
                Ui.Until(() => false, 22);
                // After 22 seconds of pumping, both windows must still show their connected
                // panels.
                Assert.True(Ui.Shows(pair[0], "pnlConnected") && Ui.Shows(pair[1], "pnlConnected"));
            }
            finally
            {
                Ui.Close(pair);
            }
        }

        [Fact]
        public void PingIsAnsweredAndASilentPeerIsDropped()
        {
            Form1 form = Ui.Open();
            try
            {
                using (Socket peer = Ui.Peer(form))
                {
                    Messaging.Send(new Message(MessageType.Ping), peer);
                    // The form answers a ping with PingAcknowledge.
                    Assert.Equal(MessageType.PingAcknowledge, Ui.Next(peer).Type);
                    // The peer then stays silent, so within 30 seconds the form must drop it, show
                    // its connect panel and listen again.
                    Assert.True(Ui.Until(() => Ui.Shows(form, "pnlConnect"), 30));
                    Assert.True(Ui.Listens());
                }
            }
            finally
            {
                Ui.Close(form);
            }
        }

        [Fact]
        public void DisconnectTellsThePeerAndBothShowTheConnectPanel()
        {
            Form1[] pair = Ui.Pair();
            try
            {
                // The connecting window disconnects, and the listening window has to learn of it
                // from the message it sends.
                Ui.Call(pair[1], "bDisconnect_Click", EventArgs.Empty);
                Assert.True(Ui.Until(() => Ui.Shows(pair[0], "pnlConnect") && Ui.Shows(pair[1], "pnlConnect")));
                // One process holds the port once, so the side that let go first listens here.
                Assert.True(Ui.Listens());
            }
            finally
            {
                Ui.Close(pair);
            }
        }

        [Fact]
        public void ClosingTheWindowTellsThePeer()
        {
            Form1 form = Ui.Open();
            try
            {
                using (Socket peer = Ui.Peer(form))
                {
                    // Closing the window must send Disconnecting to the peer; Ui.Close in finally
                    // still stops the timers, listener and link of the closed window.
                    form.Close();
                    Assert.Equal(MessageType.Disconnecting, Ui.Next(peer).Type);
                }
            }
            finally
            {
                Ui.Close(form);
            }
        }

        /// <summary>
        /// Builds a FileDrop data object from the given paths and calls the form's drop handler
        /// directly, with empty key state and position and every effect allowed.
        /// </summary>
        static void drop(Form1 form, params string[] files)
        {
            DataObject data = new DataObject(DataFormats.FileDrop, files);
            Ui.Call(form, "pnlConnected_DragDrop", new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.All));
        }

        // The file list and name bodies, written by the sending side's own methods.
        static byte[] body(string method, object value)
        {
            // Looks up the private static method of Form1 by name and calls it with the single
            // value; its result is cast to byte[] and used as the message body.
            return (byte[])typeof(Form1).GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { value });
        }
    }
}
