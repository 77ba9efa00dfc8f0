/*
 * Tests of the add-on's business object, run through the test host. Each test restarts the host
 * with CALLAZA_m_Start and feeds scripted answers into the application's input reader. It also
 * redirects the console into a StringWriter, so that prompts raised by the direct calls are
 * answered from the script and the messages they print can be asserted. The upgrade-mail test also
 * stands up a one-session SMTP sink on the loopback interface. That sink speaks TLS with a test
 * certificate, and the test checks what the client actually sent.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Xunit;

namespace CALLAZA.Tests
{
	public class CALLAZA_Bussiness_Tests
	{
		/// <summary>
		/// Runs an empty host script first and only then installs the answers. The answers
		/// therefore serve the prompts of the calls the test makes afterwards.
		/// </summary>
		private static CALLAZA.AB1A.CALLAZA_Bussiness CALLAZA_m_Start(string callaza_a_sAnswers, out StringWriter callaza_a_oOut)
		{
			CALLAZA_TestHost.CALLAZA_m_Run("");
			CALLAZA_TestHost.CALLAZA_p_AddOn.CALLAZA_p_SboApplication.In = new StringReader(callaza_a_sAnswers);
			callaza_a_oOut = new StringWriter();
			// The console is redirected after the start, so callaza_a_oOut holds only what the
			// test's own calls print.
			Console.SetOut(callaza_a_oOut);
			return CALLAZA_TestHost.CALLAZA_p_AddOn.CALLAZA_p_Bussiness;
		}

		[Fact]
		public void AdminInfo_ReadsHostTablesAndRefusesUnknownCode()
		{
			StringWriter callaza_l_oOut;
			CALLAZA.AB1A.CALLAZA_Bussiness callaza_l_clsBussiness = CALLAZA_m_Start("", out callaza_l_oOut);
			// This starts non-empty so the final assert shows that an unknown code returns false
			// and also clears the ref value to an empty string.
			string callaza_l_sValue = "x";
			Assert.True(callaza_l_clsBussiness.CALLAZA_m_GetAdminInfo("CompanyName", ref callaza_l_sValue));
			Assert.Equal("Demo Company", callaza_l_sValue);
			Assert.True(callaza_l_clsBussiness.CALLAZA_m_GetAdminInfo("AccountSegmentsSeparator", ref callaza_l_sValue));
			Assert.Equal("-", callaza_l_sValue);
			Assert.True(callaza_l_clsBussiness.CALLAZA_m_GetAdminInfo("DisplayCurrencyontheRight", ref callaza_l_sValue));
			Assert.Equal("False", callaza_l_sValue);
			Assert.False(callaza_l_clsBussiness.CALLAZA_m_GetAdminInfo("Unknown", ref callaza_l_sValue));
			Assert.Equal("", callaza_l_sValue);
		}

		[Fact]
		public void CreateDbUser_CreatesThenVerifiesAndReportsWrongPassword()
		{
			StringWriter callaza_l_oOut;
			CALLAZA.AB1A.CALLAZA_Bussiness callaza_l_clsBussiness = CALLAZA_m_Start("", out callaza_l_oOut);
			// The user is dropped first so the first call really creates it. The three calls then
			// give 1 for created, 0 for an existing user with the same password, and -1 with the
			// message for a different password.
			CALLAZA_TestHost.CALLAZA_m_Sql("DROP USER IF EXISTS 'callaza_t1'@'localhost'");
			string callaza_l_sErr;
			Assert.Equal(1, callaza_l_clsBussiness.CALLAZA_m_CreateDbUser("callaza_t1", "pw", out callaza_l_sErr));
			Assert.Equal(0, callaza_l_clsBussiness.CALLAZA_m_CreateDbUser("callaza_t1", "pw", out callaza_l_sErr));
			Assert.Equal(-1, callaza_l_clsBussiness.CALLAZA_m_CreateDbUser("callaza_t1", "other", out callaza_l_sErr));
			Assert.Equal("The database user exists with another password.\r\nUse its password or another user.", callaza_l_sErr);
		}

		[Fact]
		public void LicenceChecks_RefuseWithTheirMessages()
		{
			StringWriter callaza_l_oOut;
			// There is one answer for each of the two refusal messages that the licence checks
			// show.
			CALLAZA.AB1A.CALLAZA_Bussiness callaza_l_clsBussiness = CALLAZA_m_Start("1\n1\n", out callaza_l_oOut);
			// Segment values are "code;name", and the refusal message lists the names, as the
			// asserted text "Sales (" and "Stock (" shows.
			Hashtable callaza_l_htSegments = new Hashtable { { "1", "A01;Sales" }, { "2", "B02;Stock" } };
			Assert.False(callaza_l_clsBussiness.CALLAZA_m_CheckSARI(callaza_l_htSegments));
			Assert.False(callaza_l_clsBussiness.CALLAZA_m_CheckSARI_NS("Owner"));
			Assert.Contains("Add-on \"CALLAZA e-Faktury\" is not licensed for:\n\rSales (", callaza_l_oOut.ToString());
			Assert.Contains("Stock (", callaza_l_oOut.ToString());
			Assert.Contains("is not licensed to \"Owner\"", callaza_l_oOut.ToString());
		}

		[Fact]
		public void CheckCLC_AsksForTheCountryWithoutOne()
		{
			StringWriter callaza_l_oOut;
			// The first check's country prompt takes "2", which the asserts tie to CZ. The second
			// call takes "3", after which the check returns false.
			CALLAZA.AB1A.CALLAZA_Bussiness callaza_l_clsBussiness = CALLAZA_m_Start("2\n3\n", out callaza_l_oOut);
			// callaza_l_sCLCEx starts as "x" so the assert shows the check clears it.
			string callaza_l_sCLCEx = "x", callaza_l_sCLCReq = "";
			Hashtable callaza_l_htSegments = new Hashtable { { "1", "A01;Sales" } };
			Assert.True(callaza_l_clsBussiness.CALLAZA_m_CheckCLC(callaza_l_htSegments, ref callaza_l_sCLCEx, ref callaza_l_sCLCReq));
			Assert.Equal("CZ", callaza_l_sCLCReq);
			Assert.Equal("", callaza_l_sCLCEx);
			Assert.False(callaza_l_clsBussiness.CALLAZA_m_CheckCLC(callaza_l_htSegments, ref callaza_l_sCLCEx, ref callaza_l_sCLCReq));
			Assert.Contains("Choose the country of add-on", callaza_l_oOut.ToString());
		}

		[Fact]
		public void DeleteMenuItem_RemovesExistingAndIgnoresMissing()
		{
			StringWriter callaza_l_oOut;
			CALLAZA.AB1A.CALLAZA_Bussiness callaza_l_clsBussiness = CALLAZA_m_Start("", out callaza_l_oOut);
			SAPbouiCOM.Menus callaza_l_oMenus = CALLAZA_TestHost.CALLAZA_p_AddOn.CALLAZA_p_SboApplication.Menus.Item("43520").SubMenus;
			// The prefix and the id are joined into the menu UID, for example "CALLAZA_" and
			// "FDEFNAS" give CALLAZA_FDEFNAS. A missing entry is ignored without throwing and
			// leaves the existing entry in place.
			callaza_l_clsBussiness.CALLAZA_m_DeleteMenuItem("CALLAZA_", "MISSING");
			Assert.True(callaza_l_oMenus.Exists("CALLAZA_FDEFNAS"));
			callaza_l_clsBussiness.CALLAZA_m_DeleteMenuItem("CALLAZA_", "FDEFNAS");
			Assert.False(callaza_l_oMenus.Exists("CALLAZA_FDEFNAS"));
		}

		[Fact]
		public void UpgradeMail_GoesToTheSinkAndLicenceNumbersAreStored()
		{
			StringWriter callaza_l_oOut;
			CALLAZA.AB1A.CALLAZA_Bussiness callaza_l_clsBussiness = CALLAZA_m_Start("", out callaza_l_oOut);
			CALLAZA.Base.AddOn.CALLAZA_AddOn callaza_l_clsAddOn = CALLAZA_TestHost.CALLAZA_p_AddOn;
			string callaza_l_sBody = "";
			callaza_l_clsBussiness.m_PrepareUpgradeMail(true, ref callaza_l_clsAddOn, ref callaza_l_sBody);
			// Without a sink the send fails inside the call and nothing is thrown.
			callaza_l_clsBussiness.m_SendUpgradeMail(callaza_l_sBody);
			// The send is expected on loopback port 25, where this listener is started only after
			// the first, failing send.
			TcpListener callaza_l_oSink = new TcpListener(IPAddress.Loopback, 25);
			callaza_l_oSink.Start();
			string callaza_l_sMail = "";
			// The sink's own certificate, made by tests/run.sh, is the one trusted.
			X509Certificate2 callaza_l_oCert = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sink.pfx"), "");
			// The sink serves one session on its own thread while the send blocks the test thread.
			Thread callaza_l_oThread = new Thread(() => callaza_l_sMail = CALLAZA_m_Receive(callaza_l_oSink, callaza_l_oCert));
			callaza_l_oThread.Start();
			// The callback is process-wide, so it accepts only the sink's certificate by hash and
			// is reset to null after the send so it cannot affect later tests.
			ServicePointManager.ServerCertificateValidationCallback = (callaza_a_oSender, callaza_a_oCert, callaza_a_oChain, callaza_a_eErrors) => callaza_a_oCert.GetCertHashString() == callaza_l_oCert.GetCertHashString();
			callaza_l_clsBussiness.m_SendUpgradeMail(callaza_l_sBody);
			// The ten-second limit keeps a hung session from stalling the test, and stopping the
			// listener afterwards releases the port.
			callaza_l_oThread.Join(10000);
			callaza_l_oSink.Stop();
			ServicePointManager.ServerCertificateValidationCallback = null;
			// "STARTTLS\n" in the record shows the client upgraded the session. The header lines
			// after it were read through the TLS stream.
			Assert.Contains("STARTTLS\n", callaza_l_sMail);
			Assert.Contains("Subject: CALLAZA e-Faktury_upgrade_Demo Company", callaza_l_sMail);
			Assert.Contains("companyname=Demo Company", callaza_l_sMail);
			Assert.Contains("companyid=12345678", callaza_l_sMail);

			// Opening the settings window and pressing 1 saves the settings row, so the licence
			// update has a row in @CALLAZA_FNAS to write its three numbers into.
			CALLAZA_TestHost.CALLAZA_m_Run("menu CALLAZA_FDEFNAS\npress 1\n");
			CALLAZA_TestHost.CALLAZA_p_AddOn.CALLAZA_p_Bussiness.m_UpdateXXNASSBOlicence();
			Assert.Equal(new object[] { "0020000001", "000000000031234567", "D1234567890" }, CALLAZA_TestHost.CALLAZA_m_Sql("SELECT U_CALLAZA_SBOCI, U_CALLAZA_SBOCS, U_CALLAZA_SBOHW FROM `@CALLAZA_FNAS`").Rows[0].ItemArray);
		}

		/// <summary>Answers one SMTP session, offering STARTTLS, and returns what the client sent.</summary>
		private static string CALLAZA_m_Receive(TcpListener callaza_a_oSink, X509Certificate2 callaza_a_oCert)
		{
			using (TcpClient callaza_l_oClient = callaza_a_oSink.AcceptTcpClient())
			{
				Stream callaza_l_oStream = callaza_l_oClient.GetStream();
				StreamReader callaza_l_oReader = new StreamReader(callaza_l_oStream);
				StreamWriter callaza_l_oWriter = new StreamWriter(callaza_l_oStream) { AutoFlush = true, NewLine = "\r\n" };
				string callaza_l_sAll = "", callaza_l_sLine;
				bool callaza_l_bData = false;
				// The sink speaks first, since an SMTP client waits for the 220 greeting before
				// sending EHLO.
				callaza_l_oWriter.WriteLine("220 sink");
				while ((callaza_l_sLine = callaza_l_oReader.ReadLine()) != null)
				{
					callaza_l_sAll += callaza_l_sLine + "\n";
					// Inside DATA, lines are only recorded. A lone "." ends the message and is the
					// one line answered, with 250.
					if (callaza_l_bData) { if (callaza_l_sLine == ".") { callaza_l_bData = false; callaza_l_oWriter.WriteLine("250 ok"); } continue; }
					// "250-" marks a continued reply, and the final "250 STARTTLS" line advertises
					// the extension that lets the client upgrade.
					if (callaza_l_sLine.StartsWith("EHLO")) { callaza_l_oWriter.WriteLine("250-sink"); callaza_l_oWriter.WriteLine("250 STARTTLS"); }
					else if (callaza_l_sLine.StartsWith("STARTTLS"))
					{
						callaza_l_oWriter.WriteLine("220 go");
						// The same network stream is wrapped in TLS and the reader and writer are
						// replaced, so every later command is read decrypted.
						SslStream callaza_l_oSsl = new SslStream(callaza_l_oStream);
						callaza_l_oSsl.AuthenticateAsServer(callaza_a_oCert);
						callaza_l_oReader = new StreamReader(callaza_l_oSsl);
						callaza_l_oWriter = new StreamWriter(callaza_l_oSsl) { AutoFlush = true, NewLine = "\r\n" };
					}
					else if (callaza_l_sLine.StartsWith("DATA")) { callaza_l_bData = true; callaza_l_oWriter.WriteLine("354 go"); }
					else if (callaza_l_sLine.StartsWith("QUIT")) { callaza_l_oWriter.WriteLine("221 bye"); break; }
					else callaza_l_oWriter.WriteLine("250 ok");
				}
				// Lines are joined with "\n" and lose their CRLF, which is why the callers look
				// for "STARTTLS\n".
				return callaza_l_sAll;
			}
		}
	}
}
