/*
 * Connects the terminal client to a local test server on the server's port and checks the
 * handshake, a card or BLIK sale decoded from the server's replies, and a refused handshake.
 */
using System;
using Valsabex.Common;
using Valsabex.Tests.Stubs;
using Xunit;

namespace Valsabex.Tests.Outside
{
    /// <summary>FirstDataVerifoneTerminal against the stand-in terminal of stubs/VerifoneTerminalStub.cs.</summary>
    public class OutsideVerifoneTerminalTests
    {
        // The second POS id makes the hello reply 124 characters long, so its length byte is '|'.
        [Theory]
        [InlineData("POS00042")]
        [InlineData("POS00042___________________________________________________________________________________________________END")]
        public void Terminal_Connect_DoesHandshakeAndTakesPosId(string pPosId)
        {
            // The stub listens before the client is built; the using blocks dispose the client
            // first, then the stub.
            using (var myStub = new VerifoneTerminalStub { PosId = pPosId })
            using (var myTerminal = new FirstDataVerifoneTerminal("127.0.0.1", myStub.Port))
            {
                myTerminal.Connect();

                Assert.Equal(pPosId, myTerminal.PosId);
                // Received holds each message the stub got, split into fields; entry 0 is the
                // handshake request.
                Assert.Equal(new[] { "2841011", "0", "", "", "", "" }, myStub.Received[0]);
            }
        }

        [Theory]
        [InlineData(false, "0000", true, "")]
        [InlineData(true, "0000", true, "")]
        [InlineData(false, "0051", false, "ODMOWA")]
        public void Terminal_SendSale_ReturnsDecodedFinish(bool pBlik, string pResultCode, bool pConfirmed, string pDenial)
        {
            using (var myStub = new VerifoneTerminalStub { Blik = pBlik, ResultCode = pResultCode })
            using (var myTerminal = new FirstDataVerifoneTerminal("127.0.0.1", myStub.Port))
            {
                myTerminal.Connect();

                // 12.349 is sent as "000000001234", meaning 1234.9 hundredths cut down to 1234
                // rather than rounded to 1235, then zero-padded to twelve digits.
                var mySale = myTerminal.SendSale(12.349m, pBlik);

                // Entry 1 is the sale request, sent after the handshake.
                Assert.Equal(new[] { "2811011", "00", "000000001234", "", "", "", "", "", "", "", "0" }, myStub.Received[1]);
                // The extra message appears only in a BLIK sale.
                Assert.Equal(pBlik, myStub.Received.Exists(m => string.Join("|", m) == "2821000|01|001|0"));
                Assert.True(mySale.IsFinished);
                Assert.Equal(pConfirmed, mySale.IsConfirmed);
                Assert.Equal(pDenial, mySale.TransactionDenialText);
                // The authorized amount is given in hundredths, while the string form shows 12.34
                // with its currency.
                Assert.Equal(1234m, mySale.AmountAuthorized);
                Assert.Equal("12.34 PLN", mySale.AmountAutorizedString);
                Assert.Equal("VISA", mySale.CardName);
                Assert.Equal("************1234", mySale.CardNumberMasked);
                Assert.Equal("A1B2C3", mySale.AuthorizationCode);
                Assert.Equal("2024-01-31", mySale.TransactionDate);
                Assert.Equal("23:59:59", mySale.TransactionTime);
            }
        }

        [Fact]
        public void Terminal_RefusedHandshake_Throws()
        {
            using (var myStub = new VerifoneTerminalStub { HelloStatus = "1" })
            using (var myTerminal = new FirstDataVerifoneTerminal("127.0.0.1", myStub.Port))
            {
                // A handshake status of "1" makes Connect throw, and PosId stays null.
                Assert.Throws<Exception>(() => myTerminal.Connect());
                Assert.Null(myTerminal.PosId);
            }
        }
    }
}
