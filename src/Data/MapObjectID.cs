/*
 * Numbers the large map objects from OBJECT_TEST at 0, so each later ID depends on its position;
 * Max is 25.
 */
namespace JaldaVel.Data
{
    /// <summary>
    /// 大オブジェ一覧
    /// </summary>
    public enum MapObjectID
	{
		OBJECT_TEST = 0,
		OBJECT_Sword1,
		OBJECT_Sword2,
		OBJECT_ACrown1,
		OBJECT_ACrown2,
		/// <summary>
		/// The thirteen dishes take 5 to 17.
		/// </summary>
		OBJECT_Dish01,
		OBJECT_Dish02,
		OBJECT_Dish03,
		OBJECT_Dish04,
		OBJECT_Dish05,
		OBJECT_Dish06,
		OBJECT_Dish07,
		OBJECT_Dish08,
		OBJECT_Dish09,
		OBJECT_Dish10,
		OBJECT_Dish11,
		OBJECT_Dish12,
		OBJECT_Dish13,
		OBJECT_Plate01,
		OBJECT_Plate02,
		OBJECT_Bowl,
		OBJECT_Glass,	
		OBJECT_License,
		OBJECT_Crown,
        OBJECT_Laby33stairway,

		Max,
	}
}
