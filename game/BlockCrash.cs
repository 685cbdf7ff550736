/*
 * A pooled effect that returns itself to the pool two seconds after every enable.
 */
using UnityEngine;

public class BlockCrash : BMRecycler {
	void OnEnable() {
		this.Invoke("Abandon", 2);
	}

	void Abandon() {
		BMPool.Abandon (this.gameObject);
	}
}
