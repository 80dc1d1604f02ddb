/*
 * Carries one remark record with id, artid, nickname, body, ip and addtime, whose properties pass
 * values straight through to their fields.
 */
using System;

namespace Belrevia.Cms.Model
{
	public class Remark
	{
		#region fields


		private int _id;
		private int _artid;
		private string _nickname;
		private string _body;
		private string _ip;
		private DateTime _addtime;
		#endregion
		public int id
		{
			set{ _id=value;}
			get{return _id;}
		}
		public int artid
		{
			set{ _artid=value;}
			get{return _artid;}
		}
		public string nickname
		{
			set{ _nickname=value;}
			get{return _nickname;}
		}
		public string body
		{
			set{ _body=value;}
			get{return _body;}
		}
		public string ip
		{
			set{ _ip=value;}
			get{return _ip;}
		}
		public DateTime addtime
		{
			set{ _addtime=value;}
			get{return _addtime;}
		}
		/// <summary>
		/// Sets nothing, so every field starts at its default: 0, null, or DateTime.MinValue for
		/// addtime.
		/// </summary>
		public Remark()
		{

		}
	}
}
