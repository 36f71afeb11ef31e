namespace LanteTra.Develop
{
	/// <summary>
	/// One entry of the developer log kept by DevTools.
	/// </summary>
	public class Report
	{
		public readonly string header;
		public readonly string content;
		public readonly ReportLevel level;

		public Report(string header, string content, ReportLevel level)
		{
			this.header = header;
			this.content = content;
			this.level = level;
		}
	}
}
