using UnityEngine;

public partial class Item
{
	/// <summary>
	/// The "expandfieldofget" skill widens the item's pick-up field over both columns, so the hero takes it
	/// from the other column too (a light is then thrown to the item, and the pick-up waits for it).
	/// </summary>
	private void ExpandColliderIfNeed()
	{
		if (!GameConstants.WearbaleItems.activeSkills.Exists(x => x.Id == "itemskill.expandfieldofget"))
		{
			return;
		}

		BoxCollider itsCollider = GetComponent<BoxCollider>();
		itsCollider.size = new Vector3(itsCollider.size.x + 4 * GameConstants.Player.X_Indent, itsCollider.size.y, itsCollider.size.z);
		expanded = true;
	}
}
