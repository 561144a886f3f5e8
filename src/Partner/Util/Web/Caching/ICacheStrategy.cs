/*
 * Declares a cache strategy contract: a settable TimeOut, adding and removing values by string
 * key, plus DependType choices.
 */
namespace Partner.Util.Web.Caching
{
	public enum DependType
	{
		Files,
		DataBase
	}
	
	public interface ICacheStrategy
	{
		#region Properties
		
		int TimeOut
		{
			get;
			set;
		}

		#endregion
		
		#region Interface Implementations
		
		void Add(
			string	key,
			object	value
		);

		void Remove (
			string	key
		);

		#endregion
	}
}
