namespace LanteTra
{
	public enum Environment_State
	{
		remove,
		sceneRemove
	}
}
