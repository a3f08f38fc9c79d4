using System;

namespace Alvanix.rLib
{
	/// <summary>
	/// A shader program: the file, its vertex attributes and its uniforms, and the transform set for
	/// each uniform (translation and scale, identity by default). Set makes it the one drawn with.
	/// </summary>
	public class rShader
	{
		string _path;
		string[] _attributes, _uniforms;
		rMatrix4[] _transforms;

		public rShader(string path, string[] attributes, string[] uniforms)
		{
			_path = path;
			_attributes = attributes;
			_uniforms = uniforms;
			_transforms = new rMatrix4[Math.Max(1, uniforms.Length)];
			for (int i = 0; i < _transforms.Length; i++) _transforms[i] = rMatrix4.Identity;
		}

		public void Set()
		{
			rGraphics.I.Shader = this;
		}

		public void SetParameter(int index, float x, float y, float z, float scaleX, float scaleY)
		{
			rMatrix4 m = rMatrix4.Identity;
			m.M11 = scaleX; m.M22 = scaleY;
			m.M41 = x; m.M42 = y; m.M43 = z;
			_transforms[index] = m;
		}

		public void SetParameterWithDefaultTransform(int index)
		{
			_transforms[index] = rMatrix4.Identity;
		}
	}
}
