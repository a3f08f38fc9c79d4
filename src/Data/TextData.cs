/*
 * Reads the text table from an rDataBuffer: after a header and a count, it decodes one UTF-8
 * string per record.
 */
using Sce.PlayStation.Core;
using Alvanix.rLib;

namespace JaldaVel.Data
{
	/// <summary>データ：テキスト</summary>
	public struct TextData{

		public string	Text{ get; set; }	/// <summary>テキスト</summary>

		public static TextData[]  CreateDB(rDataBuffer data){
			rBytesConverter bytesConverter = new rBytesConverter(data);
			bytesConverter.Seek(4);

			int count = bytesConverter.ToInt32();

			TextData[] datas = new TextData[ count ];

			for( int i=0;i<count; i++){
				datas[i].Text		= bytesConverter.ToUTF8();
			}

			return datas;
		}
	}
}
