/*
 * Holds one article record as plain mutable state: each property reads and writes its own private
 * field with no checks, so any value, null strings included, is stored as given.
 */
using System;

namespace Belrevia.Cms.Model
{
	/// <summary>
	/// 文章实体类
	/// </summary>
	public class Article
	{
		private int _id;
		private string _topic;
		private string _content;
		private string _author;
		private DateTime _addtime;
		private int _viewnum;
		private string _poster;
		/// <summary>
		/// columnid and columnname are separate fields, so setting one never updates the other;
		/// classid and classname work the same way.
		/// </summary>
		private int _columnid;
		private string _columnname;
		private string _classname;
		private int _classid;
		private int _classic;
		public Article()
		{}
		/// <summary>
		/// Sets only the id: strings stay null, numbers stay 0 and addtime stays DateTime.MinValue
		/// until assigned.
		/// </summary>
		public Article(int ID)
		{
			this._id=ID;
		}
		/// <summary>
		/// Sets id and topic only; content and the other fields keep their defaults.
		/// </summary>
		public Article(int ID,string Topic)
		{
			this._id=ID;
			this._topic=Topic;
		}
		public int id
		{
			set{ _id=value;}
			get{ return _id;}
		}
		public string topic
		{
			set{ _topic=value;}
			get{ return _topic;}
		}
		public string content
		{
			set{ _content=value;}
			get{ return _content;}
		}
		public string author
		{
			set{ _author=value;}
			get{ return _author;}
		}
		public DateTime addtime
		{
			set{ _addtime=value;}
			get{ return _addtime;}
		}
		public int viewnum
		{
			set{ _viewnum=value;}
			get{ return _viewnum;}
		}
		public string poster
		{
			set{ _poster=value;}
			get{ return _poster;}
		}
		public int columnid
		{
			set{ _columnid=value;}
			get{ return _columnid;}
		}
		public string columnname
		{
			set{ _columnname=value;}
			get{ return _columnname;}
		}
		public string classname
		{
			set{ _classname=value;}
			get{ return _classname;}
		}
		public int classid
		{
			set{ _classid=value;}
			get{ return _classid;}
		}
		public int classic
		{
			set{ _classic=value;}
			get{ return _classic;}
		}
	}
}
