/*
 * Each frame the left mouse button is held, raycasts all UI under the pointer. When HitArea is
 * among the hits, it tells the owning tile that the insert point is below that tile.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Unlight;


public class CardTileHitBottom : MonoBehaviour
{
	public CardTile cardTile;
	
	public GameObject HitArea;

	// 親タイルを通してドラッグ中のタイルにデータセット
	
	// ドラッグ中はRayCastに未反応になる
	// Rayが未反応、該当の場所になるとRay発過

	void Update()
	{
		// ドラッグ中のみ
		if (Input.GetMouseButton(0))
		{
			// ドラッグでヒットする ヒットをやめる
			var raycaster = new PointerEventData( EventSystem.current );
			raycaster.position = Input.mousePosition;

			var results = new System.Collections.Generic.List<RaycastResult>();

			// すべてのGameobject
			EventSystem.current.RaycastAll( raycaster, results );

			bool isHitArea = false;
			// Only the object assigned as HitArea counts; every other hit object is ignored.
			for ( int i = 0; i < results.Count; i ++ ) {
				if ( results[ i ].gameObject == HitArea )
				{
					isHitArea = true;
					break;
				}
			}
			if (isHitArea)
			{
				// ドラッグしているタイルに情報を流して、情報をもたせる.
				cardTile.OnMouseEnterBottom();
			}
				
		}

	}

}
