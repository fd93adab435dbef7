/*
 * Starts a local SMTP sink once for the test class and sends mail through the mailer and the
 * configured SMTP accounts. Each test then finds its own message in the sink's folder by its
 * subject. The fixture constructor does not return until the sink's port accepts a TCP connection,
 * so tests never send before the server is listening. Dispose stops the server process before
 * deleting the folder it writes into. The last test needs its own configuration, so it runs its
 * code in a separate AppDomain.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Valsabex.Common;
using Xunit;

namespace Valsabex.Tests.Outside
{
    /// <summary>
    /// aiosmtpd (Debian python3-aiosmtpd) on 127.0.0.1 at the SmtpPort of App.config, writing what it
    /// receives through stubs/smtp_sink.py into a temporary folder.
    /// </summary>
    public sealed class OutsideSmtpServer : IDisposable
    {
        /// <summary>
        /// The constructor starts the sink on this port and the explicit-settings test passes it
        /// straight to the mailer; tests that read the configuration send to this port only if the
        /// configured SmtpPort matches it.
        /// </summary>
        public const int Port = 25025;
        /// <summary>
        /// A GUID in "N" format (32 hex digits, no dashes) makes the folder unique to each fixture
        /// instance, so runs never read each other's messages; Dispose deletes it.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "valsabex-smtp-" + Guid.NewGuid().ToString("N"));
        private readonly Process m_Server;

        public OutsideSmtpServer()
        {
            // aiosmtpd's -l sets the listen address and -c names the handler class, which receives
            // the folder as its argument; UseShellExecute must be false for the environment
            // variable set below to reach the process.
            var myInfo = new ProcessStartInfo("/usr/bin/python3", $"-m aiosmtpd -n -l 127.0.0.1:{Port} -c smtp_sink.TextSink {Folder}") { UseShellExecute = false };
            // Lets the interpreter import the sink module from the test output directory.
            myInfo.EnvironmentVariables["PYTHONPATH"] = AppDomain.CurrentDomain.BaseDirectory;
            m_Server = Process.Start(myInfo);
            // Polls about every 100 ms: for i = 0..299 a refused connection sleeps and retries, so
            // the wait lasts roughly 30 seconds; at i = 300, or once the process has exited, the
            // filter no longer matches and the SocketException fails the fixture.
            for (int i = 0; ; i++)
            {
                try
                {
                    // A successful connect shows the port is open; the probe client is disposed
                    // before the constructor returns.
                    using (new TcpClient("127.0.0.1", Port)) return;
                }
                catch (SocketException) when (i < 300 && !m_Server.HasExited)
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>The received message with this subject, as the sink wrote it.</summary>
        public string Received(string pSubject)
        {
            // Single throws when no message or more than one message matches, so every test must
            // use a subject of its own; the newlines on both sides keep a subject from matching a
            // longer one that starts with it.
            return Directory.GetFiles(Folder, "*.txt").Select(File.ReadAllText).Single(t => t.Contains("\nSubject: " + pSubject + "\n"));
        }

        public void Dispose()
        {
            // WaitForExit after Kill ensures the server has stopped writing before its folder is
            // deleted recursively.
            m_Server.Kill();
            m_Server.WaitForExit();
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// xUnit builds one OutsideSmtpServer before the first test of this class, hands it to every
    /// test, and disposes it after the last test.
    /// </summary>
    public class OutsideMailTests : IClassFixture<OutsideSmtpServer>
    {
        private readonly OutsideSmtpServer m_Server;

        public OutsideMailTests(OutsideSmtpServer pServer)
        {
            m_Server = pServer;
        }

        [Fact]
        public void Mailer_ConfigSettings_SendsHtmlBodyReadFromFile()
        {
            // The body holds non-ASCII letters written as UTF-8, so the assertion at the end
            // checks that they survive reading and sending.
            string myBodyFile = Path.GetTempFileName();
            File.WriteAllText(myBodyFile, "<html><body><b>Zażółć gęślą jaźń</b></body></html>", Encoding.UTF8);
            var myMailer = new Mailer();
            // The true argument goes with the text/html header asserted below.
            myMailer.PrepareMail(new MailAddress("biuro@valsabex.test", "Biuro"), "Faktura łódzka", true);
            myMailer.Mail.To.Add("klient@example.test");
            myMailer.ReadBodyFromFile(myBodyFile);
            // The file is deleted before Send, so sending succeeds without the file still
            // existing.
            File.Delete(myBodyFile);

            Assert.True(myMailer.Send());

            string myReceived = m_Server.Received("Faktura łódzka");
            // The MAIL FROM line is the envelope sender, while the next assertion checks the From
            // header with its display name.
            Assert.Contains("MAIL FROM: biuro@valsabex.test\n", myReceived);
            Assert.Contains("From: Biuro <biuro@valsabex.test>\n", myReceived);
            Assert.Contains("Content-Type: text/html\n", myReceived);
            Assert.Contains("<b>Zażółć gęślą jaźń</b>", myReceived);
        }

        [Fact]
        public void Mailer_ConfigSettings_RecipientListOverloadPreparesClient()
        {
            var myMailer = new Mailer();
            // This overload takes recipients and a body instead of a sender, so From is set
            // afterwards, before Send.
            myMailer.PrepareMail(new[] { new MailAddress("klient@example.test") }.ToList(), "Lista adresatow", "-");
            myMailer.Mail.From = new MailAddress("biuro@valsabex.test");
            Assert.True(myMailer.Send());
            Assert.Contains("RCPT TO: klient@example.test\n", m_Server.Received("Lista adresatow"));
        }

        [Fact]
        public void Mailer_GivenSettings_SendsToParsedRecipients()
        {
            // One string mixes ';' and ',' separators, field prefixes, and display names written
            // in both <...> and [...] form; the field assertion below checks the parsed order To,
            // Cc, Bcc.
            var myRecipients = MailAddressExt.GetMailAddressExtList("TO:Jan Nowak <jan@example.test>; DW:ewa@example.test, UDW:Szef [szef@example.test]");
            var myMailer = new Mailer("127.0.0.1", OutsideSmtpServer.Port, "u", "p", "kasa@valsabex.test", "Kasa 1");
            // Mono's SmtpClient writes To with MailAddress.ToString(), which MailAddressExt overrides
            // with its field prefix ("DW:..." reads as an address group), so plain copies are given.
            myMailer.PrepareMail(myRecipients.Select(r => new MailAddress(r.Address, r.DisplayName)).ToList(), "Raport dzienny", "Obrót: 1234,50 zł");

            // The Boolean result is not checked here; the received message is what this test
            // checks.
            myMailer.Send();

            string myReceived = m_Server.Received("Raport dzienny");
            Assert.Equal(new[] { MailAddressExt.FieldType.To, MailAddressExt.FieldType.Cc, MailAddressExt.FieldType.Bcc }, myRecipients.Select(r => r.Field).ToArray());
            // The copies drop each address's field, so all three, including the Bcc one, arrive
            // together as envelope recipients and in the To header.
            Assert.Contains("RCPT TO: jan@example.test, ewa@example.test, szef@example.test\n", myReceived);
            Assert.Contains("To: Jan Nowak <jan@example.test>, ewa@example.test, Szef <szef@example.test>\n", myReceived);
            Assert.Contains("From: Kasa 1 <kasa@valsabex.test>\n", myReceived);
            // For a plain body the header is text/plain and the text follows directly after the
            // blank line.
            Assert.Contains("Content-Type: text/plain\n\nObrót: 1234,50 zł", myReceived);
        }

        [Theory]
        [InlineData("Shop", "Sklep Łódź <sklep@valsabex.test>")]
        [InlineData("", "Valsabex <noreply@valsabex.test>")]
        public void SmtpAccount_ReadsAccountFromConfig_AndSendsThroughIt(string pAccount, string pFrom)
        {
            var myAccount = new SmtpAccount(pAccount);
            // Putting the account name in the subject lets each case find its own message through
            // Received.
            string mySubject = "Konto [" + pAccount + "]";

            // Sends with the account's SmtpClient directly, not through the mailer.
            myAccount.Smtp.Send(new MailMessage(myAccount.From, new MailAddress("klient@example.test")) { Subject = mySubject, Body = "-" });

            Assert.Contains("From: " + pFrom + "\n", m_Server.Received(mySubject));
        }

        [Fact]
        public void SmtpAccount_PortAbove32767()
        {
            // 40025 is above short.MaxValue (32767), so this shows the port is not held in a
            // signed 16-bit value.
            Assert.Equal(40025, new SmtpAccount("HighPort").Smtp.Port);
        }

        /// <summary>appSettings are per process, so the program without SmtpHost runs in an AppDomain with its own config file.</summary>
        [Fact]
        public void Mailer_MissingSmtpHostSetting_Throws()
        {
            // The temporary config holds SmtpPort only, so SmtpHost is missing.
            string myConfig = Path.GetTempFileName();
            File.WriteAllText(myConfig, "<configuration><appSettings><add key=\"SmtpPort\" value=\"25\" /></appSettings></configuration>");
            // The base directory stays that of the tests so the new domain can load the test and
            // library assemblies.
            var myDomain = AppDomain.CreateDomain("NoSmtpHost", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = myConfig });
            try
            {
                // DoCallBack runs the method inside the other domain and the exception crosses
                // back to this one; its message must name the missing key.
                var myEx = Assert.Throws<ConfigurationErrorsException>(() => myDomain.DoCallBack(PrepareMailFromConfig));
                Assert.Contains("SmtpHost", myEx.Message);
            }
            finally
            {
                // Unloading in finally frees the domain and deletes the config file even when an
                // assertion fails.
                AppDomain.Unload(myDomain);
                File.Delete(myConfig);
            }
        }

        /// <summary>
        /// A static method gives a delegate with no instance target, so DoCallBack does not have to
        /// carry this test class into the other domain.
        /// </summary>
        private static void PrepareMailFromConfig()
        {
            new Mailer().PrepareMail(new MailAddress("biuro@valsabex.test"), "-");
        }
    }
}
