/*
 * Singleton factory that turns a shader kind name into an rShader with its program file, vertex
 * attribute names and uniform names.
 */
using Alvanix.rLib;

namespace JaldaVel
{
	public class ShaderFactory : rIResourceFactory<rShader>
	{
		protected ShaderFactory ()
		{
		}
		
		static ShaderFactory _sInstance;
		public static ShaderFactory I {
			get {
				if (_sInstance == null) _sInstance = new ShaderFactory();
				return _sInstance;
			}
		}
		
		public rShader Create (string kind, string group)
		{
			rShader res = null;
			
			// The group is ignored, and any kind other than "Simple" or "VertexColor" returns
			// null.
			switch (kind) {
			case "Simple":
				res = new rShader("shaders/Simple.cgx",
				                  new string[]{"a_Position"},
				                  new string[]{"WorldViewProj", "MaterialColor"});
				break;
			case "VertexColor":
				res = new rShader("shaders/VertexColor.cgx",
				                  new string[]{"a_Position", "a_Color"},
				                  new string[]{"WorldViewProj"});
				break;
			}
			
			return res;
		}
		
		public void Destroy (object data, string name, string group)
		{
		}
	}
}
