namespace NorriLia.Poco
{
	/// <summary>
	/// A course category; the service's list starts with the Id -1 entry that stands for all.
	/// </summary>
	public class Category
	{
		public int Id { get; set; }
		public string Name { get; set; }
	}
}
