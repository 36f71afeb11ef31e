namespace LanteTra.Develop
{
	public enum ReportLevel
	{
		log,
		warning,
		error,
		critical
	}
}
