using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace konnektor.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheLocalAddressAndListensOnPort6581()
        {
            Form1 form = Ui.Open();
            try
            {
                string address = Utilities.GetIPAddress().ToString();
                Assert.Equal(address, Ui.Field<Label>(form, "lAddress").Text);
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(address, 6581);
                    Assert.True(client.Connected);
                }
            }
            finally
            {
                Ui.Close(form);
            }
        }
    }
}
