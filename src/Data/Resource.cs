/*
 * Reads the resource list from an rDataBuffer. After a header and a record count, each record
 * gives a name, a bind name, a compression flag and a bind type.
 */
using Alvanix.rLib;

namespace JaldaVel.Data
{
	/// <summary>データ：リソース情報</summary>
	public struct Resource
	{
		public string	Name		{ get; set; }		/// <summary>名前</summary>
		public string	BindName	{ get; set; }		/// <summary>バインド名</summary>
		public bool		Compress	{ get; set; }		/// <summary>圧縮</summary>
		public BindType	BindType	{ get; set; }		/// <summary>バインドタイプ</summary>

		public static Resource[] CreateDB(rDataBuffer data){
			rBytesConverter bytesConverter = new rBytesConverter(data);
			bytesConverter.Seek(4);

			int count = bytesConverter.ToInt32();

			Resource[] datas = new Resource[ count ];

			for( int i=0;i<count; i++){
				// The fields must be read in this order: the two strings, then the Boolean flag,
				// then the Int32 bind type.
				datas[i].Name			= bytesConverter.ToUTF8();
				datas[i].BindName		= bytesConverter.ToUTF8();
				datas[i].Compress		= bytesConverter.ToBoolean();
				datas[i].BindType		= (BindType)bytesConverter.ToInt32();
			}

			return datas;
		}
	}
}
