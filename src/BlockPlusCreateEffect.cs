/*
 * Forwards a LineUser to its assigned profile UI so that UI redraws.
 */
using UnityEngine;

public class BlockPlusCreateEffect : MonoBehaviour {
    public Zenletia.UserProfileUI profileUi;

    public void Refresh(Zenletia.Model.LineUser user) {
	profileUi.Refresh (user);
    }
}
