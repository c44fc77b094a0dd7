/*
 * Runs a two-peer file transfer over TCP on port 6581. One instance listens on its local address
 * while the other connects to an address typed by the user. After that, Windows Forms timers poll
 * the socket on the UI thread, and handleMessage drives a lockstep protocol. A dropped file list
 * goes out as FileSendRequest, and the receiver picks a folder and answers FileSendAccept or
 * FileSendDeny. Each file is then announced by BlockStartRequest and acknowledged, sent as
 * BlockSend chunks that are each acknowledged with BlockReceived, and closed by SendingEnded. The
 * state field decides which one of the four stacked panels updateGUI shows. The transfer fields
 * are shared across handlers and must stay consistent between the two peers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Text;
using System.Threading;

namespace konnektor
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Takes no arguments, so updateGUI can hand itself to Invoke and run again on the UI
        /// thread.
        /// </summary>
        private delegate void guiCallback();

        /// <summary>
        /// Polling interval in milliseconds of tCheckConnection while no transfer is running; it is
        /// restored after every transfer and every timeout.
        /// </summary>
        private const int idleTime = 500; // How long we wait when no traffic is passing. (Smaller numbers makes an improvement in file transfer speed)
        /// <summary>
        /// Has two uses: the polling interval in milliseconds during a transfer, and the number of
        /// consecutive empty polls before a Ping is sent. At idleTime 500, that is ten polls,
        /// roughly five seconds plus the receive waits.
        /// </summary>
        private const int sendingTime = 10; // Evaluate if there is something to send. (Smaller numbers makes an improvement in file transfer speed)
        /// <summary>
        /// Upper bound for one BlockSend payload. A 1,200,000-byte file goes out as 500000, 500000
        /// and 200000 bytes.
        /// </summary>
        private const int blockSize = 500000; // Message per send/receive in bytes.

        /// <summary>
        /// These Windows Forms timers tick on the UI thread, so their handlers can touch controls
        /// directly.
        /// </summary>
        private System.Windows.Forms.Timer tCheckListener = new System.Windows.Forms.Timer(); 
        private System.Windows.Forms.Timer tCheckConnection = new System.Windows.Forms.Timer();
        private System.Windows.Forms.Timer tDialog = new System.Windows.Forms.Timer();

        private TcpListener listener;
        private Socket connection;
        private State state;
        private string homeAddress;
        /// <summary>
        /// Maps file path to length. The sender fills it from the dropped files. The receiver fills
        /// it from the request and uses it to validate incoming names and to total the size.
        /// </summary>
        private Dictionary<String, long> fileNames = new Dictionary<string, long>();
        /// <summary>
        /// The sender's ordered copy of the fileNames keys, indexed by fileListIndex; it is rebuilt
        /// on every FileSendAccept.
        /// </summary>
        private List<String> names = new List<string>();
        private int fileListIndex;
        /// <summary>
        /// Bytes of the current file read (sender) or written (receiver) so far. The sender
        /// compares it with the file length to set fileSendEnded.
        /// </summary>
        private long fileStreamIndex;
        private FileStream fsOut, fsIn;
        private bool fileSendEnded;
        private string destination;
        /// <summary>
        /// Counts consecutive polls that returned no message. It is reset by any received message
        /// and on every new connection.
        /// </summary>
        private int comCount;
        /// <summary>
        /// True after this side sends a Ping, which stops further pings. It is cleared when a Ping
        /// arrives from the peer, on disconnect, on a new connect and on timeout.
        /// </summary>
        private bool pinged;
        /// <summary>
        /// Running total across all files of one incoming transfer; it is reset when the
        /// destination folder is chosen.
        /// </summary>
        private long totalBytesReceived;
        private string version = "0.9 Beta";
        private bool fullVersion = false;
        
       
       

        public Form1()
        {
            
            InitializeComponent();

            // Narrows the window to one panel column. The designer places the panels side by side
            // at x 12, 278, 543 and 809.
            Size = new System.Drawing.Size(290, Height);

            // Set the panels locations and size.
            pnlConnecting.Location = pnlConnect.Location;
            // Stacks every panel on one spot, so the single panel that updateGUI shows for each
            // state is the only one visible.
            pnlConnected.Location = pnlConnect.Location;
            pnlTransfer.Location = pnlConnect.Location;

            // Get the local IP Address.
            string localAddress = Utilities.GetIPAddress().ToString();

            if (!String.IsNullOrEmpty(localAddress))
            {
                homeAddress = localAddress;

                // On a loopback address, the target box is prefilled with the same address that
                // the listener below binds to.
                if (homeAddress == "127.0.0.1")
                    tAddress.Text = "127.0.0.1";
            }
            else
            {
                MessageBox.Show("Unable to get local IP address" + System.Environment.NewLine +System.Environment.NewLine+
                    "Make sure your network card is properly installed", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Close();
            }


            // The notice appears only when the helper reports a first run.
            if (Utilities.IsFirstRun())
            {
                MessageBox.Show("If this is the first time you run Konnektor, you might get a warning from your firewall"+ System.Environment.NewLine + System.Environment.NewLine+
                    "Please tell the firewall to let Konnektor through or it will not work", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            // Binds to the same local address and to the port that bConnect_Click dials, so both
            // peers run identical code.
            listener = new TcpListener(Utilities.GetIPAddress(), 6581);

            // Starts accepting before the state is set, because updateGUI for Listening only
            // changes panels and text and does not start the listener.
            startListening();
            state = State.Listening;
           
            // Timer for checking if there is a pending connection.
            tCheckListener.Tick += new EventHandler(tCheckListener_Tick);

            // Shows the connect panel with the local address, since state is now Listening.
            updateGUI();

           
            // Timer for checking if there are pending messages and if the connection is alive.
            tCheckConnection.Interval = idleTime;
            // The timer is only configured here; updateGUI starts it when the state becomes
            // Connected.
            tCheckConnection.Tick += new EventHandler(tCheckConnection_Tick);

            // Timer for displaying the dialog as we cannot do it on a background thread.
            tDialog.Interval = 100;
            // tDialog is started from handleMessage once per file request and stops itself on its
            // first tick.
            tDialog.Tick += new EventHandler(tDialog_Tick);
        }
        /// <summary>
        /// Switches from connection polling to listening. tCheckListener then checks once a second
        /// for a waiting peer. A start failure, such as a port already in use, is only reported
        /// through lListening, which the designer starts hidden.
        /// </summary>
        private void startListening()
        {
            try
            {
                tCheckConnection.Stop();
                listener.Start();

                tCheckListener.Interval = 1000;
                tCheckListener.Start();
                
                lListening.Text = "Listening";
            }
            catch
            {
                lListening.Text = "Not listening";
            }
        }
        
        /// <summary>
        /// The timer stops on entry and restarts only when nothing is pending, so ticks never
        /// overlap and polling ends once a peer is accepted.
        /// </summary>
        private void tCheckListener_Tick(object sender, EventArgs e)
        {
            tCheckListener.Stop();

            if (listener.Pending())
            {
                connection = listener.AcceptSocket();
                // Non-blocking mode lets the polling receive return instead of holding the UI
                // thread, and NoDelay sends each small control message at once.
                connection.Blocking = false;
                connection.NoDelay = true;
                comCount = 0;
                // Stopping the listener means a second peer cannot connect while this link is up.
                listener.Stop();
                state = State.Connected;
                updateGUI();
            }
            else
                tCheckListener.Start();
        }
        /// <summary>
        /// Uses the same stop-on-entry pattern. Returning on a null connection without a restart
        /// leaves polling off until the next Connected state starts it.
        /// </summary>
        private void tCheckConnection_Tick(object sender, EventArgs e)
        {
            tCheckConnection.Stop();

            if (connection == null)
                return;

            // A socket that reports itself closed sends the form back to listening without
            // notifying the peer.
            if (!connection.Connected)
            {
                state = State.Listening;
                updateGUI();
                connection.Close();
                connection = null;
                startListening();
                return;
            }

            // Check for messages.
            Message message = Messaging.Receive(connection, 100);

            // The counts are polls, not time. A Ping goes out at sendingTime empty polls, and at
            // 35 empty polls with a Ping outstanding the link is dropped.
            if (message == null)
            {

                comCount++;

                tCheckConnection.Start();

                if (comCount >= sendingTime && !pinged)
                {
                    Message ping = new Message(MessageType.Ping);
                    Messaging.Send(ping, connection);
                    pinged = true;
                }
               

                // This timeout path matches disconnect but sends nothing to the peer, and it also
                // restores the idle polling interval.
                if (comCount >= 35 && pinged == true) // Connection timed out, disconnect.
                {
                    pinged = false;
                    state = State.Listening;
                    updateGUI();
                    try
                    {
                        connection.Disconnect(false);
                    }
                    catch { }
                    connection.Close();
                    connection = null;
                    tCheckConnection.Interval = idleTime;
                    startListening();
                }
            }
            else
            {
                // Any message, acknowledgements included, counts as proof that the peer is alive.
                comCount = 0;
                handleMessage(message);
                tCheckConnection.Start();
            }

        }

        /// <summary>
        /// The layout is an Int32 count followed by, for each entry, a length-prefixed UTF-8 string
        /// and an Int64. One entry named a.txt with length 12 gives 4 + (1 + 5) + 8 = 18 bytes.
        /// </summary>
        private static byte[] serializeFileList(Dictionary<String, long> list)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8);
            writer.Write(list.Count);
            foreach (KeyValuePair<String, long> pair in list)
            {
                writer.Write(pair.Key);
                writer.Write(pair.Value);
            }
            writer.Flush();
            return stream.ToArray();
        }

        /// <summary>
        /// Reads the layout written by serializeFileList. A repeated name overwrites the earlier
        /// entry through the indexer instead of throwing.
        /// </summary>
        private static Dictionary<String, long> deserializeFileList(byte[] data)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(data), Encoding.UTF8);
            int count = reader.ReadInt32();
            Dictionary<String, long> list = new Dictionary<string, long>();
            for (int i = 0; i < count; i++)
            {
                string name = reader.ReadString();
                list[name] = reader.ReadInt64();
            }
            return list;
        }

        /// <summary>
        /// Uses the same length-prefixed UTF-8 string encoding as the file list and carries the
        /// path in BlockStartRequest.
        /// </summary>
        private static byte[] serializeName(string name)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8);
            writer.Write(name);
            writer.Flush();
            return stream.ToArray();
        }

        private static string deserializeName(byte[] data)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(data), Encoding.UTF8);
            return reader.ReadString();
        }

        /// <summary>
        /// Runs on the UI thread from tCheckConnection_Tick. The sender also calls it again with a
        /// locally made FileSendAccept to move to the next file.
        /// </summary>
        private void handleMessage(Message message)
        {
           
            switch (message.Type)
            {
                case MessageType.Ping:
                    {
                        pinged = false;

                        // When the acknowledgement cannot be sent, the link is treated as dead.
                        if (!Messaging.Send(new Message(MessageType.PingAcknowledge), connection))
                            disconnect();
                    } break;
                case MessageType.Disconnecting:
                    {
                        disconnect();
                    } break;

                case MessageType.FileSendRequest:
                    {
                        // Read the list of files.
                        byte[] data = message.GetData();
                        fileNames = deserializeFileList(data);
                        fileListIndex = 0;
                        // The folder dialog is deferred to tDialog, so it opens after this polling
                        // tick has returned.
                        tDialog.Start();
                    } break;

                case MessageType.FileSendDeny:
                    {
                       
                        state = State.Connected;
                        updateGUI();
                    } break;
                // Sender side. This case also serves every later file, so fileListIndex is not
                // reset here, and names follows the dictionary's enumeration order.
                case MessageType.FileSendAccept:
                    {
                        state = State.Sending;
                        tCheckConnection.Interval = sendingTime;
                        names.Clear();

                        foreach (String name in fileNames.Keys)
                            names.Add(name);

                        byte[] bytes = serializeName(names[fileListIndex]);

                        Message Message = new Message(MessageType.BlockStartRequest, bytes);
                        Messaging.Send(Message, connection);
                        updateGUI();
                    } break;
                // The receiver accepts a name only while Receiving with a chosen folder, only if
                // the name was in the offered list, and only if it has a file-name part.
                case MessageType.BlockStartRequest: // We just received the filename.
                    {
                        // Only files of a transfer we have accepted are received.
                        if (state != State.Receiving || String.IsNullOrEmpty(destination))
                            break;

                        // Convert the stream of filename to data.
                        byte[] data = message.GetData();
                        string name = deserializeName(data);

                        if (!fileNames.ContainsKey(name) || String.IsNullOrEmpty(Path.GetFileName(name)))
                            break;

                        // Only the last path segment is kept, so C:\docs\a.txt is written as
                        // destination\a.txt.
                        lFileName.Text = Path.GetFileName(name);
                        // Prepare to receive the data.
                        try
                        {
                            // Closes the previous file of a multi-file transfer. The empty catch
                            // also covers fsIn still being null before the first file.
                            fsIn.Flush();
                            fsIn.Close();
                        }
                        catch { }
                        // FileMode.Create overwrites a file of the same name in the destination.
                        fsIn = new FileStream(destination + '\\' + lFileName.Text, FileMode.Create);
                        fileStreamIndex = 0;
                        fileSendEnded = false;
                        Message Message = new Message(MessageType.BlockStartAccept);
                        Messaging.Send(Message, connection);
                    } break;

                // The sender opens the current file and sends its first block. A zero-length file
                // gives an empty array and a read of 0, and 0 equals Length, so it ends after one
                // empty BlockSend.
                case MessageType.BlockStartAccept: // We get the go ahead to send it.
                    {
                        // Read the first block.
                        fsOut = new FileStream(names[fileListIndex], FileMode.Open, FileAccess.Read);
                        fileStreamIndex = 0;
                        fileSendEnded = false;
                        byte[] bytes = new byte[Math.Min(blockSize, fsOut.Length - fileStreamIndex)];
                        fileStreamIndex += fsOut.Read(bytes, 0, bytes.Length);

                        if (fileStreamIndex == fsOut.Length)
                            fileSendEnded = true;

                        Message Message = new Message(MessageType.BlockSend, bytes);
                        Messaging.Send(Message, connection);
                    } break;

                case MessageType.BlockSend: // Block received.
                    {
                        // Blocks are dropped unless a transfer was accepted and the current file
                        // stream is open for writing.
                        if (state != State.Receiving || fsIn == null || !fsIn.CanWrite)
                            break;

                        byte[] bytes = message.GetData();
                        fsIn.Write(bytes, 0, bytes.Length);
                       
                        fileStreamIndex += bytes.Length;
                        // Unlike fileStreamIndex, this total keeps growing across all files of the
                        // transfer.
                        totalBytesReceived += bytes.Length;
                        updateCurrentBytes();
                        Message Message = new Message(MessageType.BlockReceived);
                        Messaging.Send(Message, connection);
                    } break;

                // The next block is read only after the previous one is acknowledged, so at most
                // one block is ever in flight.
                case MessageType.BlockReceived: // My last block was received, send the next one.
                    {
                        if (fileSendEnded) // This file has been sent.
                        {
                            fileListIndex++;
                            if (fileListIndex >= names.Count) // All files has been sent.
                            {
                                // Only the last file's stream is closed here; earlier files are
                                // closed in the next-file branch below.
                                fsOut.Flush();
                                fsOut.Close();

                                Message Message = new Message(MessageType.SendingEnded);
                                Messaging.Send(Message, connection);
                                tCheckConnection.Interval = idleTime;
                                state = State.Connected;
                                updateGUI();

                                // Without fullVersion set, the form shows a notice and closes
                                // after the first completed transfer. The receiver does the same
                                // on SendingEnded.
                                if (fullVersion == false)
                                {
                                    MessageBox.Show("This is a demo version and only one file can be sent\n\r\n\rPlease go to www.obrator.com to get your hands on the full version.",
                                        "Demoversion",
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Information);
                                    this.Close();
                                }
                            }
                            else // Next file.
                            {
                                fsOut.Close();
                                // Advancing fileListIndex and then reusing the FileSendAccept case
                                // sends the next file's BlockStartRequest.
                                handleMessage(new Message(MessageType.FileSendAccept));
                            }
                        }
                        else // Continue sending the same file.
                        {
                            // For a 1,200,000-byte file, the index goes 500000 after the first
                            // block, then 1,000,000, then min(500000, 200000) more to 1,200,000,
                            // which equals Length and ends the file.
                            byte[] bytes = new byte[Math.Min(blockSize, fsOut.Length - fileStreamIndex)];
                            fileStreamIndex += fsOut.Read(bytes, 0, bytes.Length);

                            if (fileStreamIndex == fsOut.Length)
                                fileSendEnded = true;

                            Message Message = new Message(MessageType.BlockSend, bytes);
                            Messaging.Send(Message, connection);
                        }
                    } break;

                case MessageType.SendingEnded: // Sending ended.
                    {
                        // Closes the receiver's last file. Earlier files were closed when the next
                        // BlockStartRequest arrived.
                        fsIn.Flush();
                        fsIn.Close();
                        tCheckConnection.Interval = idleTime;
                        state = State.Connected;
                        updateGUI();

                        if (fullVersion == false)
                        {
                            MessageBox.Show("This is a demo version and only one file can be sent\n\r\n\rPlease go to www.obrator.com to get your hands on the full version.", 
                                "Demoversion", 
                                MessageBoxButtons.OK, 
                                MessageBoxIcon.Information);
                            this.Close();
                        }
                    } break;

                case MessageType.PingAcknowledge:
                    break;

            }
        }
        /// <summary>
        /// This timer cannot be started on a non-UI thread, so I made it a separate one which is called by this one used in handleMessage.
        /// </summary>
        private void tDialog_Tick(object sender, EventArgs e)
        {
            // Stopping first makes this a one-shot tick for each request.
            tDialog.Stop();

            // ShowDialog is modal, but it still pumps messages, so tCheckConnection keeps polling
            // while the folder is chosen.
            if (fileDestinationDialog.ShowDialog() == DialogResult.OK)
            {
                 // The fields below are set before any reply can be handled, because no tick runs
                 // between these UI-thread statements.
                 Messaging.Send(new Message(MessageType.FileSendAccept), connection);
                destination = fileDestinationDialog.SelectedPath;
                state = State.Receiving;
                updateGUI();
                // Calculate total length.
                double length = 0;
                foreach (long fileLength in fileNames.Values)
                    length += (double)fileLength / 1024;

                string unit = " KB";

                if (length > 1024)
                {
                    length /= 1024;
                    unit = " MB";
                }
                totalBytesReceived = 0;
                lBytes.Text = "/" + length.ToString("N") + unit;
                tCheckConnection.Interval = sendingTime;
            }
            else
            {
                Messaging.Send(new Message(MessageType.FileSendDeny), connection);
                state = State.Connected;
                updateGUI();
            }
        }
        /// <summary>
        /// Uses the same KB-to-MB scaling without a unit. 2,097,152 bytes gives 2048 KB, which is
        /// above 1024, so 2.00 is shown.
        /// </summary>
        private void updateCurrentBytes()
        {
            double length = (double)totalBytesReceived / 1024;
            if (length > 1024)
                length /= 1024;
            
            lCurrentBytes.Text = length.ToString("N");
        }

        /// <summary>
        /// Shared teardown that stops polling, resets ping tracking, closes the socket and listens
        /// again. It runs on a received Disconnecting, on a failed ping reply and after
        /// bDisconnect_Click.
        /// </summary>
        private void disconnect()
        {
            tCheckConnection.Stop();
            pinged = false;
            state = State.Listening;
            updateGUI();
            try
            {
                connection.Disconnect(false);
            }
            catch { }
            connection.Close();
            connection = null;
            startListening();
        }
        /// <summary>
        /// Use this function to update the GUI. GUI must be updated via the UI thread, so when we receive our messages on the background thread, we must call this so it can be done.
        /// </summary>
        private void updateGUI()
        {
            
            // Callers on other threads, such as the connect callback, are redirected here, and
            // Invoke blocks them until the UI thread has run the update.
            if (this.InvokeRequired)
            {
                guiCallback del = updateGUI;
                this.Invoke(del);
                return;
            }
            

            switch (state)
            {
                case State.Listening:
                    {
                        this.Text = "Konnektor v" + version;
                        lAddress.Text = homeAddress;
                        pnlConnecting.Hide();
                        pnlConnected.Hide();
                        pnlTransfer.Hide();
                        pnlConnect.Show();
                    } break;

                case State.Connecting:
                    {
                        pnlConnect.Hide();
                        pnlConnected.Hide();
                        pnlTransfer.Hide();
                        pnlConnecting.Show();
                    } break;

                case State.Connected:
                    {
                        pnlConnect.Hide();
                        pnlConnecting.Hide();
                        pnlTransfer.Hide();
                        pnlConnected.Show();
                        // Entering Connected is what starts polling. The timer is not started for
                        // any other state. As on an accepted link, no second peer is listened for.
                        tCheckListener.Stop();
                        listener.Stop();
                        tCheckConnection.Start();
                    } break;

                // The sender enters this state after a drop and stays in it until FileSendAccept
                // or FileSendDeny arrives.
                case State.Negotiating:
                    {
                        pnlConnect.Hide();
                        pnlConnecting.Hide();
                        pnlConnected.Hide();
                        pnlTransfer.Show();
                        lTransfer.Text = "Negotiating...";
                    } break;

                case State.Sending:
                    {
                        pnlConnect.Hide();
                        pnlConnecting.Hide();
                        pnlConnected.Hide();
                        pnlTransfer.Show();
                        lTransfer.Text = "Sending, please wait...";
                    } break;
                case State.Receiving:
                    {
                        pnlConnect.Hide();
                        pnlConnecting.Hide();
                        pnlConnected.Hide();
                        pnlTransfer.Show();
                        lTransfer.Text = "Receiving, please wait...";
                    } break;
            }

        }
        
        /// <summary>
        /// The same port is dialled that the listener uses, so the peer must be another instance of
        /// this form.
        /// </summary>
        private void bConnect_Click(object sender, EventArgs e)
        {
            IPAddress address;

            if (IPAddress.TryParse(tAddress.Text, out address))
            {
                connection = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // The state is set first, as connectEnd may run before BeginConnect returns.
                pinged = false;
                state = State.Connecting;
                // connectEnd is passed as the completion callback and runs when the attempt
                // finishes, which is why updateGUI can be reached off the UI thread.
                connection.BeginConnect(address, 6581, new AsyncCallback(this.connectEnd), null);
                updateGUI();
            }
            else
            {
                MessageBox.Show("The address is not valid " + tAddress.Text, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The parameter named state hides the field, hence the this.state qualifiers.
        /// </summary>
        private void connectEnd(object state)
        {
            if (this.state != State.Connecting) // Cancelled.
                return;

            // Setting Connected makes updateGUI stop the listener and start socket polling.
            if (connection.Connected) // Succesful connect.
            {
                this.state = State.Connected;
            }
            else // Connection error.
            {
                MessageBox.Show("There is no one at that address " + tAddress.Text, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                connection.Close();
                this.state = State.Listening;
            }
            // Starts the empty-poll counter fresh for the new link.
            comCount = 0;
            updateGUI();
        }

        

        /// <summary>
        /// Enter in the address box acts like the Connect button, but only while the connect panel
        /// is showing.
        /// </summary>
        private void tAddress_KeyDown(object sender, KeyEventArgs e)
        {
            if (!pnlConnect.Visible)
                return;

            if (e.KeyCode == Keys.Return)
                bConnect_Click(this, EventArgs.Empty);
        }

        private void bCancel_Click(object sender, EventArgs e)
        {
            state = State.Listening;
            // Closing the socket ends the pending connect, which connectEnd then leaves alone.
            connection.Close();
            updateGUI();
        }

        
        /// <summary>
        /// Telling the peer first lets it drop the link at once instead of waiting for its ping
        /// timeout.
        /// </summary>
        private void bDisconnect_Click(object sender, EventArgs e)
        {
            Message disconnecting = new Message(MessageType.Disconnecting);
            Messaging.Send(disconnecting, connection);
            disconnect();
        }

        /// <summary>
        /// Stops both timers so no poll runs during shutdown, and flushes any partly received file.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            tCheckConnection.Stop();
            tCheckListener.Stop();

            try
            {
                fsIn.Flush();
                fsIn.Close();
            }
            catch { }
           
            // The peer is notified only when a link is up, judged by which panel is visible.
            if (pnlConnected.Visible || pnlTransfer.Visible)
            {
                Message Message = new Message(MessageType.Disconnecting);
                Messaging.Send(Message, connection);
                Thread.Sleep(450); // Give the remote machine time to receive it.
            }
        }

        /// <summary>
        /// Only file drops get an effect. Other data keeps the default None, so DragDrop does not
        /// fire for it.
        /// </summary>
        private void pnlConnected_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effect = DragDropEffects.All;
        }

        /// <summary>
        /// Rebuilds the offer from scratch. File.Exists is false for directories, so dropped
        /// folders are skipped.
        /// </summary>
        private void pnlConnected_DragDrop(object sender, DragEventArgs e)
        {
            string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
            fileNames.Clear();
            

            fileListIndex = 0;
            
            foreach (string file in files)
            {
                
                if (File.Exists(file))
                {
                    FileInfo fileinfo = new FileInfo(file);

                    fileNames.Add(file, fileinfo.Length);
                }

                // In the demo the loop always ends after the first dropped entry. If that entry is
                // not an existing file, nothing is offered.
                if (fullVersion == false)
                {
                    
                        break;
                }

            }

            // When nothing valid was dropped, the form stays Connected and sends nothing.
            if (fileNames.Count == 0)
                return;

            // Once sent, the request holds the sender in Negotiating until the peer accepts or
            // denies.
            Message Message = new Message(MessageType.FileSendRequest, serializeFileList(fileNames));
            Messaging.Send(Message, connection);
            state = State.Negotiating;
            updateGUI();
        }

        /// <summary>
        /// Opens the link label's text through the shell.
        /// </summary>
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(linkLabel1.Text);
        }
    }
}
