using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Collections.Generic;
using System.Windows.Forms;

namespace konnektor {
    public class Messaging {
        // A message that its wait ran out on, with its size bytes, kept for the next call on the socket.
        private static Dictionary<Socket, KeyValuePair<byte[], MemoryStream>> unfinished = new Dictionary<Socket, KeyValuePair<byte[], MemoryStream>>();

        /// <summary>
        /// Sends a Message over a Socket.
        /// </summary>
        /// <param name="message">Message to send.</param>
        /// <param name="socket">Open Socket to the intended recipient.</param>
        /// <returns>True on success, false on failure.</returns>
        public static bool Send(Message message, Socket socket) {
            if (socket == null) 
                return false; // `!socket.connected` check will crash if null passed
            if ( !socket.Connected ) return false;

            try {
                // Data must hold at least Size bytes.
                socket.Send(message.Data, (int)message.Size, SocketFlags.None);
                return true;
            } catch { return false; }
        }

        /// <summary>
        /// Receives a Message over a Socket.
        /// </summary>
        /// <param name="socket">Open Socket to the remote sender.</param>
        /// <param name="Timeout">Number of 10 millisecond waits for the rest of a Message. What has come when they run out is kept for the next call.</param>
        /// <returns>Complete Message, or null.</returns>
        public static Message Receive(Socket socket, int Timeout) {
            // don't try to work with a null parameter
            // check if socket has anything available first- return null if it doesn't
            if (socket == null)
                return null;
            // A kept partial message is resumed only once at least one new byte is waiting.
            if (socket.Available == 0)
                return null;

            try {
                KeyValuePair<byte[], MemoryStream> kept;
                if ( unfinished.TryGetValue(socket, out kept) || socket.Available >= 4 ) {
                    // The entry is taken out first, so an exception while reading drops the kept
                    // partial message.
                    unfinished.Remove(socket);
                    byte[] ByteSize = kept.Key ?? new byte[4];
                    if ( kept.Key == null )
                        socket.Receive(ByteSize, 0, 4, SocketFlags.None);
                    // BitConverter reads in the machine's byte order, while Message writes its
                    // size with BinaryWriter in little-endian order.
                    uint Size = BitConverter.ToUInt32(ByteSize, 0);

                    // a message always carries its 32 byte header and must fit in a byte array
                    if ( Size < 32 || Size > int.MaxValue )
                        return null;

                    // collect the body as it arrives, so memory grows with the bytes actually received
                    MemoryStream body = kept.Value ?? new MemoryStream();
                    int Read = (int)body.Length;
                    // Size counts the 4 size bytes, so a Size of 132 leaves 128 bytes to read.
                    int total = (int)Size - 4;
                    byte[] chunk = new byte[1024];

                    // attempt to grab data from socket
                    while ( Read < total ) {
                        while ( ( socket.Available == 0 ) && ( Timeout > 0 ) ) { 
                            Thread.Sleep(10); 
                            Timeout--; 
                        }

                        // The wait ran out after Timeout times 10 milliseconds. The size bytes and
                        // the body so far are kept under this socket, and the call gives null.
                        if ( socket.Available == 0 ) {
                            unfinished[socket] = new KeyValuePair<byte[], MemoryStream>(ByteSize, body);
                            return null;
                        }

                        int remaining = total - Read;
                        // Capping at remaining leaves the next message's bytes on the socket, and
                        // the 1024 byte chunk caps each read.
                        int count = Math.Min(Math.Min(socket.Available, remaining), chunk.Length);
                        int received = socket.Receive(chunk, 0, count, SocketFlags.None);
                        body.Write(chunk, 0, received);
                        Read += received;
                    }

                    // create buffer and prepend size
                    Message ret = new Message(Size);
                    ByteSize.CopyTo(ret.Data, 0);
                    // GetBuffer can return an array longer than the stream, so only the collected
                    // body bytes are copied, placed behind the 4 size bytes.
                    Buffer.BlockCopy(body.GetBuffer(), 0, ret.Data, 4, total);

                    // end
                    if(ret.Unpack())
                        return ret;
                }
            } catch { }

            return null;
        }
    }

    /// <summary>
    /// The size is at byte 0, the protocol version at 4, the type at 8 and the body from byte 32.
    /// The constructors don't write bytes 12 to 31.
    /// </summary>
    public class Message {
        /// <summary>Size of Message in bytes (uint). Must be at least 32 bytes.</summary>
        public uint Size;
	    /// <summary>Type of the message.</summary>
        public MessageType Type;
        /// <summary>Contents of message.</summary>
        public byte[] Data = new byte[1024];

	    private uint protocolVersion = 1;

        public Message() {
        }

        /// <summary>
        /// Sizes up to 1024 keep the default array.
        /// </summary>
        public Message(uint size) {
           if(size > 1024)
                Data = new byte[size];
        }

        public Message(MessageType type) {
            Type = type;
            Size = 32;
            
            MemoryStream ms = new MemoryStream(Data);
            BinaryWriter sw = new BinaryWriter(ms);
            
            sw.Write(Size);
            sw.Write(protocolVersion);
            sw.Write((uint)Type);

            ms.Dispose();
            sw.Flush();
            sw.Close();
        }

        public Message(MessageType type, byte[] body) {
            Type = type;
            // Size counts the 32 byte header, so a 100 byte body gives a Size of 132.
            Size = (uint)(32 + body.Length);
            // Data starts at 1024 bytes, so a 1000 byte body, which needs 1032, gets a larger
            // array.
            if(32 + body.Length > this.Data.Length)
                this.Data = new byte[body.Length + 32];

            MemoryStream ms = new MemoryStream(Data);
            BinaryWriter sw = new BinaryWriter(ms);
            
            sw.Write(Size);
            sw.Write(protocolVersion);
            sw.Write((uint)Type);
            sw.Seek(32, SeekOrigin.Begin);
            sw.Write(body);
            
            ms.Dispose();
            sw.Flush();
            sw.Close();
        }

        public bool Unpack() {
            MemoryStream ms = new MemoryStream(Data);
            BinaryReader br = new BinaryReader(ms);

            Size = br.ReadUInt32();

            // Data must hold the whole message that the size field claims.
            if(Size < 32 || Size > Data.Length)
            	return false;

                       
            uint pv = br.ReadUInt32();
            // A message with a different protocol version is refused.
            if(pv != protocolVersion)
                return false;

            Type = (MessageType)br.ReadUInt32();
            
            return true;
        }
        
        public byte[] GetData() {
            // This needs a Size of at least 32, as set by the typed constructors or a successful
            // Unpack. A Size of 132 gives 100 bytes.
            byte[] ret = new byte[Size - 32];
            for(int i = 32; i < Size; ++i)
                ret[i - 32] = Data[i];
            
            return ret;
        }
    }

    public class Utilities {
        public static IPAddress GetIPAddress() {
            try {
                string hostName = Dns.GetHostName(); // get local machine's name
                IPHostEntry address = Dns.GetHostEntry(hostName); // get local machine's DNS entry from host name
                // An empty address list throws here, so the method gives null.
                return address.AddressList[address.AddressList.GetLength(0) - 1]; // return the entry's last IPAddress
            } catch {
                return null; // wasn't possible to find local IP address
            }
        }

        // Checks for settings files
        public static bool IsFirstRun() {
            return !System.IO.File.Exists(@"C:\konnektor\data\settings.ini");
        }
    }

	public enum State { None, Listening, Connecting, Connected, Sending, Receiving, Negotiating }

    public enum MessageType {
		// NONE:
        None = 0,

        // HANDSHAKE: ---------------------------------------------------------
        // - PING:
        Ping,

        // - PING ACKNOWLEDGE:
        PingAcknowledge,

        // - DISCONNECTING:
        Disconnecting,

        // FILE SENDING: ------------------------------------------------------
        // - FILE SEND REQUEST:
        FileSendRequest,

        // - FILE SEND ACCEPT:
        FileSendAccept,

        // - FILE SEND DENY:
        FileSendDeny,

        // - BLOCK REQUEST:
        BlockStartRequest,

        // - BLOCK ACCEPT:
        BlockStartAccept,

        // - BLOCK:
        BlockSend,

        // - BLOCK RECEIVED:
        BlockReceived,

        // - SENDING ENDED:
        SendingEnded,
    }
}
