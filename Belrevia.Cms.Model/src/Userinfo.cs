namespace Belrevia.Cms.Model
{
	/// <summary>
	/// 管理员信息：pwd 为 MD5 后的密码
	/// </summary>
	public class Userinfo
	{
		private string _pwd;

		public string pwd
		{
			set{ _pwd=value;}
			get{return _pwd;}
		}
	}
}
