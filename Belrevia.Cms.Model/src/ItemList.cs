/*
 * Stores an id, a cid and an item string in mutable properties with no validation.
 */
namespace Belrevia.Cms.Model
{
	public class ItemList
	{
		private int _id;
		private int _cid;
		private string _item;
		public ItemList()
		{}
		/// <summary>
		/// Leaves cid at 0, so callers that need it must use the three-argument constructor or set
		/// it afterwards.
		/// </summary>
		public ItemList(int ID,string ITEM)
		{
			this._id=ID;
			this._item=ITEM;
		}
		public ItemList(int ID,int CID,string ITEM)
		{
			this._id=ID;
			this._cid=CID;
			this._item=ITEM;
		}

		public int id
		{
			set{ _id=value;}
			get{ return _id;}
		}
		public int cid
		{
			set{ _cid=value;}
			get{ return _cid;}
		}
		public string item
		{
			set{ _item=value;}
			get{ return _item;}
		}
	}
}
