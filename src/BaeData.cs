// Bae animation data (*.bab): UTF-8 text, one record a line; '#' starts a comment, fields are
// separated by spaces or tabs, all numbers are integers.
//   f <ticks>                            a new frame, shown for ticks / Def.BaeFramePerSecond s
//   p <image> <sx> <sy> <w> <h> <x> <y>  a part of that frame: image 0 = Bae.CharaImage,
//                                        1 = WeaponImage, 2 = ShieldImage; (sx, sy, w, h) is the
//                                        source rectangle in that texture in pixels; (x, y) is
//                                        the part's top-left corner relative to Bae.Position
//                                        (y down). Parts are drawn in file order.
// Example, a two-frame walk of a 48x48 cell sheet, drawn centred above the position:
//   f 5
//   p 0 0 0 48 48 -24 -48
//   f 5
//   p 0 48 0 48 48 -24 -48
using System;
using System.Collections.Generic;
using System.Text;

namespace JaldaVel
{
	public class BaeData
	{
		internal struct Part
		{
			public int Image, SrcX, SrcY, Width, Height, X, Y;
		}

		internal struct Frame
		{
			public float Time;
			public Part[] Parts;
		}

		internal Frame[] Frames { get; private set; }
		/// <summary>Sum of the frame times, in seconds.</summary>
		internal float Length { get; private set; }

		public void Load(byte[] bytes)
		{
			List<Frame> frames = new List<Frame>();
			List<Part> parts = null;
			float time = 0;
			foreach (string raw in Encoding.UTF8.GetString(bytes).Split('\n'))
			{
				int comment = raw.IndexOf('#');
				string[] f = (comment < 0 ? raw : raw.Substring(0, comment)).Split(new char[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
				if (f.Length == 0) continue;
				if (f[0] == "f" && f.Length == 2)
				{
					if (parts != null) frames.Add(new Frame { Time = time, Parts = parts.ToArray() });
					parts = new List<Part>();
					time = int.Parse(f[1]) / (float)Data.Def.BaeFramePerSecond;
				}
				else if (f[0] == "p" && f.Length == 8 && parts != null)
				{
					parts.Add(new Part { Image = int.Parse(f[1]), SrcX = int.Parse(f[2]), SrcY = int.Parse(f[3]),
						Width = int.Parse(f[4]), Height = int.Parse(f[5]), X = int.Parse(f[6]), Y = int.Parse(f[7]) });
				}
				else
				{
					throw new FormatException("bad Bae record: " + raw);
				}
			}
			if (parts != null) frames.Add(new Frame { Time = time, Parts = parts.ToArray() });

			Frames = frames.ToArray();
			Length = 0;
			foreach (Frame frame in Frames) Length += frame.Time;
		}
	}
}
