// Stand-in for UnityEngine.SceneManagement and UnityEngine.Serialization: the client only imports these namespaces (scenes are made by UnityHost.LoadScene).
using System;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager { }
}

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class FormerlySerializedAsAttribute : Attribute
	{
		public FormerlySerializedAsAttribute(string oldName) { }
	}
}
