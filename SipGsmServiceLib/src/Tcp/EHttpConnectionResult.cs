namespace SipGsmServiceLib.Tcp
{
	/// <summary>
	/// Outcome of one HTTP exchange, direct or through a proxy.
	/// </summary>
	public enum EHttpConnectionResult
	{
		/// <summary>
		/// Success is 0, so a default-initialized value reads as Success. The other members take
		/// consecutive values after it, so inserting one renumbers every later member.
		/// </summary>
		Success = 0,
		Aborted,

		ResolveDomainError,
		ResolveDomainTimeout,
		SockConnectTimeout,
		SockConnectError,

		SendTimeout,
		SendError,
		ReceiveTimeout,
		ReceiveError,
		SockWasClosed,

		HostConnectionError,
		ProxyConnectionError,
		ProxyAuthError,

		ProxySendTimeout,
		ProxySendError,
		ProxyReceiveTimeout,
		ProxyReceiveError,
		ProxySocks_NonSocks5,
		ProxySocks_NotSupportMethods,
		ProxySocks5_ErrorProxy,
		ProxySocks5_ErrorRulesRestricted,
		ProxySocks5_ErrorNetNotAvailable,
		ProxySocks5_ErrorHostNotAvailable,
		ProxySocks5_ErrorConnectionRestricted,
		ProxySocks5_ErrorTTLTimeout,
		ProxySocks5_ErrorCommandNotAvailable,
		ProxySocks5_ErrorAddressTypeNotAvailable,
		ProxySocks5_ErrorOther,

		HostResponseError,
		HostContentError
	}

	public delegate void HandleClientTcpConnectionInvoker(System.Net.Sockets.Socket socket);
}
