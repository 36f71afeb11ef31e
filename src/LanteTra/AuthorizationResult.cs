namespace LanteTra
{
	public enum AuthorizationResult
	{
		ok,
		failed,
		notAllowed
	}
}
