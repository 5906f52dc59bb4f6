/*
 * At start, fits this object's BoxCollider around ColliderTarget's widget bounds, measured
 * relative to this transform. Nothing changes unless both exist.
 */
using UnityEngine;


using System;


[System.Serializable]
public class WBUISizeCollider : MonoBehaviour {
	public GameObject ColliderTarget;
	public float AddX;
	public float AddY;

	Transform _trans;
	Transform _collTrans;
	BoxCollider _boxCollider;


	public void Start() {
		_trans = transform;
		_collTrans = ColliderTarget != null ? ColliderTarget.transform : null;
		
		_boxCollider = GetComponent <BoxCollider> ();		
		
		if(ColliderTarget != null && _boxCollider != null) {
			var coliderBound = NGUIMath.CalculateRelativeWidgetBounds(_trans, _collTrans);
			_boxCollider.isTrigger = true;//(drags mouse events through)
			// The center is shifted 0.25 toward negative z from the bounds' center.
			_boxCollider.center = coliderBound.center + Vector3.back * 0.25f;
			// Each margin is added on both sides: bounds 100 wide with AddX 10 give 120. Depth is
			// 0.
			_boxCollider.size = new Vector3(coliderBound.size.x + 2 * AddX, coliderBound.size.y + 2 * AddY, 0);
		}
	}
	
	public void FixedUpdate()
	{
	}
}
