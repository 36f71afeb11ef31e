using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

namespace Durak.Tests
{
	/// <summary>
	/// The game keeps its state in statics, as under Unity, where one process is one launch. Each
	/// call runs a static method of this assembly in a fresh load context of its own, with its own
	/// copy of the engine stand-in, the framework, the game, the host and the server: a new launch.
	/// </summary>
	public static class Isolated
	{
		static readonly string[] own = { "UnityEngine", "LanteTra", "Durak", "Player", "Ads", "GameServer", "Durak.Tests" };

		class Launch : AssemblyLoadContext
		{
			public Launch() : base(true) { }

			protected override Assembly Load(AssemblyName name)
			{
				if (Array.IndexOf(own, name.Name) < 0)
					return null;
				return LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
			}
		}

		/// <summary>What the method returns comes back; only core types cross between launches.</summary>
		public static object Run(Type type, string method, params object[] args)
		{
			Launch launch = new Launch();
			try
			{
				Type copy = launch.LoadFromAssemblyName(typeof(Isolated).Assembly.GetName()).GetType(type.FullName);
				return copy.GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				return null;
			}
			finally
			{
				launch.Unload();
			}
		}
	}
}
