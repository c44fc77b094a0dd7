/*
 * Opens one window and checks that it shows the local address and accepts a connection on port
 * 6581, then frees the port.
 */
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
                Assert.Equal(Utilities.GetIPAddress().ToString(), Ui.Field<Label>(form, "lAddress").Text);
                Assert.True(Ui.Listens());
            }
            finally
            {
                Ui.Close(form);
            }
        }
    }
}
