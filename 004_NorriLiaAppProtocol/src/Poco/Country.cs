namespace NorriLia.Poco
{
	/// <summary>
	/// An entry of the service's country or language list.
	/// </summary>
	public class Country
	{
		public int Id { get; set; }
		public string Name { get; set; }

		/// <summary>
		/// Combo boxes without a DisplayMemberPath show the name.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}
	}
}
