/*
 * Tests the message layer without any window. One message goes between two sockets joined through
 * a TcpListener on a free port and must arrive unchanged, with nothing left over. A message sent
 * in two parts is finished by a later Receive after a too-short wait. Unpack must refuse a header
 * the test alters, and a null or unconnected socket must give null or false.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace konnektor.Tests
{
    public class MessagingTests
    {
        /// <summary>
        /// Bodies of 1000 and 5000 bytes, each byte set to its index mod 256, so a shifted or
        /// reordered byte fails the comparison.
        /// </summary>
        [Theory]
        [InlineData(1000)]
        [InlineData(5000)]
        public void MessageGoesOverASocketIntact(int length)
        {
            byte[] body = new byte[length];
            for (int i = 0; i < length; i++)
                body[i] = (byte)i;
            // Port 0 lets the system choose a free port; listener is stopped once the single link
            // is accepted.
            TcpListener listener = new TcpListener(Utilities.GetIPAddress(), 0);
            listener.Start();
            using (Socket sender = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                sender.Connect((IPEndPoint)listener.LocalEndpoint);
                using (Socket receiver = listener.AcceptSocket())
                {
                    listener.Stop();
                    Assert.True(Messaging.Send(new Message(MessageType.BlockSend, body), sender));
                    Thread.Sleep(100);
                    Message message = Messaging.Receive(receiver, 100);
                    Assert.Equal(MessageType.BlockSend, message.Type);
                    Assert.Equal(body, message.GetData());

                    // Everything sent has been read, so a further wait of 100 ms returns null.
                    Assert.Null(Messaging.Receive(receiver, 100));

                    // A message whose wait runs out is finished by the next call, and a timeout of
                    // 0 takes what has already come.
                    Message sent = new Message(MessageType.BlockSend, body);
                    // Only the first 500 bytes of the packed data are sent, and a 1 ms wait must
                    // give no message.
                    sender.Send(sent.Data, 0, 500, SocketFlags.None);
                    Thread.Sleep(100);
                    Assert.Null(Messaging.Receive(receiver, 1));
                    // The rest is Size - 500 bytes; once it has arrived, a timeout of 0 returns
                    // the whole message.
                    sender.Send(sent.Data, 500, (int)sent.Size - 500, SocketFlags.None);
                    Thread.Sleep(100);
                    Assert.Equal(body, Messaging.Receive(receiver, 0).GetData());
                }
            }
        }

        /// <summary>
        /// As the test's name states, the first change gives a size that is too short and the
        /// second another protocol version, and Unpack must return false for each.
        /// </summary>
        [Fact]
        public void UnpackRejectsAShortSizeAndAnotherProtocolVersion()
        {
            Message message = new Message(MessageType.Ping);
            message.Data[0] = 31;
            Assert.False(message.Unpack());
            message.Data[0] = 32;
            message.Data[4] = 2;
            Assert.False(message.Unpack());
        }

        [Fact]
        public void NullOrUnconnectedSocketsSendAndReceiveNothing()
        {
            Assert.Null(Messaging.Receive(null, 100));
            // Sending on an unconnected socket fails with false rather than an exception.
            Assert.False(Messaging.Send(new Message(MessageType.Ping), null));
            using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                Assert.False(Messaging.Send(new Message(MessageType.Ping), socket));
        }
    }
}
