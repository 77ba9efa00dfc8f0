/*
 * Sends one mail built from the public fields through SmtpClient. It reports success as a bool and
 * puts any failure's message in the out string instead of throwing.
 */
using System;
using System.Net;
using System.Net.Mail;

namespace CALLAZA.Base
{
	/// <summary>
	/// Sends one mail through an SMTP server.
	/// </summary>
	public class CALLAZA_EmailViaSMTP
	{
		public string CALLAZA_p_From = "";
		public string CALLAZA_p_To = "";
		public string CALLAZA_p_Subject = "";
		public string CALLAZA_p_Body = "";
		public string CALLAZA_p_Host = "";
		public int CALLAZA_p_Port = 25;
		public bool CALLAZA_p_EnableSsl;
		public bool CALLAZA_p_UseDefaultCredentials;
		public string CALLAZA_p_User = "";
		public string CALLAZA_p_Password = "";
		public string CALLAZA_p_Domain = "";

		public bool CALLAZA_m_SendEmail(out string callaza_a_sErrMsg)
		{
			callaza_a_sErrMsg = "";
			try
			{
				// Client and message are both disposed after the send, whether it succeeds or
				// fails.
				using (SmtpClient callaza_l_oClient = new SmtpClient(CALLAZA_p_Host, CALLAZA_p_Port))
				using (MailMessage callaza_l_oMessage = new MailMessage(CALLAZA_p_From, CALLAZA_p_To, CALLAZA_p_Subject, CALLAZA_p_Body))
				{
					callaza_l_oClient.EnableSsl = CALLAZA_p_EnableSsl;
					callaza_l_oClient.UseDefaultCredentials = CALLAZA_p_UseDefaultCredentials;
					// Explicit credentials are set only when default credentials are off;
					// otherwise user, password and domain are ignored.
					if (!CALLAZA_p_UseDefaultCredentials) callaza_l_oClient.Credentials = new NetworkCredential(CALLAZA_p_User, CALLAZA_p_Password, CALLAZA_p_Domain);
					callaza_l_oClient.Send(callaza_l_oMessage);
				}
				return true;
			}
			catch (Exception callaza_err)
			{
				callaza_a_sErrMsg = callaza_err.Message;
				return false;
			}
		}
	}
}
