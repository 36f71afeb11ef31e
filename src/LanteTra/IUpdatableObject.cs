namespace LanteTra
{
	/// <summary>
	/// An object Application calls every frame, before and after the current environment's update.
	/// </summary>
	public interface IUpdatableObject
	{
		void BeforeUpdate(float deltaTime);
		void AfterUpdate(float deltaTime);
	}
}
