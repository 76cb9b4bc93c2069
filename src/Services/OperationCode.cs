namespace Services
{
	/// <summary>
	/// Kinds of back-end requests whose time-out Netflow gives.
	/// </summary>
	public enum OperationCode
	{
		TelbeToCGSMessage,
		TelbeToLBEntriesByRankRange,
		TelbeToLBPlayerEntry,
		TelbeToMail
	}
}
