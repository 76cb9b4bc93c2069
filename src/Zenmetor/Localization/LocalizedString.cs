namespace Zenmetor.Localization
{
	/// <summary>
	/// A text id whose text is looked up in the current locale when it is shown.
	/// </summary>
	public class LocalizedString
	{
		private readonly string _id;

		public LocalizedString(string id)
		{
			_id = id;
		}

		public override string ToString()
		{
			return Strings.GetString(_id);
		}
	}
}
