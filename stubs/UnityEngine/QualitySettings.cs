// Stand-in for the Unity engine: QualitySettings (the values are kept; nothing is drawn).
namespace UnityEngine
{
	public sealed class QualitySettings : Object
	{
		static BlendWeights s_BlendWeights = (BlendWeights)4;
		static int s_MasterTextureLimit;

		public static BlendWeights blendWeights
		{
			get { return s_BlendWeights; }
			set { s_BlendWeights = value; }
		}

		public static int masterTextureLimit
		{
			get { return s_MasterTextureLimit; }
			set { s_MasterTextureLimit = value; }
		}

		public static int vSyncCount { get; set; }

		public static int antiAliasing { get; set; }
	}
}
