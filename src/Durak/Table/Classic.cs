namespace Durak.Table
{
	/// <summary>
	/// The classic game of durak; the base table does all the work.
	/// </summary>
	public class Classic : Table
	{
		public Classic(Durak.Environments.Table_Classic table) : base(table)
		{
		}
	}
}
