/*
 * A plain holder of an id and a name, each a property over its own field.
 */
namespace Belrevia.Cms.Model
{
	/// <summary>
	/// 栏目或分类：编号与名称
	/// </summary>
	public class ClassItem
	{
		private int _id;
		private string _name;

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
	}
}
