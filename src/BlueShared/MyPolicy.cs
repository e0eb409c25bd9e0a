/*
 * Certificate policy that accepts a server certificate only when the reported problem code is
 * zero.
 */
using System.Net;

namespace BlueShared
{
	internal class MyPolicy : ICertificatePolicy {
		public virtual bool CheckValidationResult( ServicePoint srvPoint, global::System.Security.Cryptography.X509Certificates.X509Certificate certificate, WebRequest request, int certificateProblem) { return ( certificateProblem == 0); }
	}

}
