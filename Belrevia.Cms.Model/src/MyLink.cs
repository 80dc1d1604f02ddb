/*
 * Holds a link record of id, name, logo and url as mutable properties, each storing whatever value
 * it is given.
 */
namespace Belrevia.Cms.Model
{
	public class MyLink 
	{
		private int _id;
		private string _name;
		private string _logo;
		private string _url;

		public MyLink()
		{}
		/// <summary>
		/// Sets name, logo and url but not id, which stays 0 until assigned.
		/// </summary>
		public MyLink(string Name,string Logo,string Url)
		{
			this._name=Name;
			this._logo=Logo;
			this._url=Url;
		}

		public int id
		{
			set{ _id=value;}
			get{return _id;}
		}
		public string name
		{
			set{ _name=value;}
			get{return _name;}
		}
		public string logo
		{
			set{ _logo=value;}
			get{return _logo;}
		}
		public string url
		{
			set{ _url=value;}
			get{return _url;}
		}

	}
}
