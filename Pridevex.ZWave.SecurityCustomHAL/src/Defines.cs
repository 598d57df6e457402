/*
 * Defines progress values for a secure exchange and for the nonce get/report exchange that goes
 * with it; most steps come in Sent, Received and Missing forms.
 */
namespace Pridevex.ZWave.SecurityCustomHAL
{
    public enum States
    {
       	None,
		SendDataSecure,
         Failed,
        SchemeGetWaiting,
        SchemeGetSent,
        SchemeGetReceived,
        SchemeGetMissing,
        SchemeInheritSent,
        SchemeInheritReceived,
        SchemeInheritMissing,
        SchemeReportSent,
        SchemeReportReceived,
        SchemeReportMissing,
        SchemeReportSecureSent,
        SchemeReportSecureReceived,
        SchemeReportSecureMissing,
        KeySetSent,
        KeySetReceived,
        KeySetMissing,
        KeyVerifySent,
        KeyVerifyRecived,
        KeyVerifyMissing,
        SupportedCommandsGetSent,
    }
	public enum NonceStates
    {
        None,
        NonceGetSent,
        NonceGetReceived,
        NonceGetMissing,
        NonceReportSent,
        NonceReportReceived,
        NonceReportMissing,
    }
}
