/*
 * Builds an outline mesh around a set of block cells or a rectangle and shows it through the
 * MeshFilter. Border, rounding and line width are percentages of blockScale: a border of 10 with a
 * blockScale of 2 gives 0.2 world units. AnimateTex scrolls the line texture sideways without end.
 */
using UnityEngine;
using System.Collections;
using BMCommon;

public class DashBound : MonoBehaviour {

	private Mesh mesh;

	//edit these
	public float border = 0; // percentage a block size
	public Point[] points;
	public float blockScale = 1f;
	public float round = 7f;
	public float lineWidth = 15f;
	public float lineUVScale = 3;

	void OnEnable ()
	{
		SetBlockPositions (points);
	}

	public void SetBlockPositions (Point[] blks)
	{
		float bd = this.blockScale * this.border * 0.01f;
		float rd = this.blockScale * this.round * 0.01f; //this is a percentage of block scale
		float ln = this.blockScale * this.lineWidth * 0.01f;
		float un = this.lineUVScale;
		
		// The earlier generated mesh is destroyed before a new one is built, so repeated calls
		// don't pile up meshes.
		if(mesh != null) {
			DestroyImmediate (mesh, true);
			mesh = null;
		}
		mesh =  BMTool.CreateBoundMeshFromBlocks(blks, blockScale, bd, rd, ln, un, LineOffset.Centered, LineOffset.Centered);
		
		GetComponent<MeshFilter>().sharedMesh = mesh;
	}

	public void SetRect (Rect rc)
	{
		// Rounding here scales with the rectangle's width, while line width still scales with
		// blockScale.
		float rd = rc.width * this.round * 0.01f;
		float ln = this.blockScale * this.lineWidth * 0.01f;
		float un = this.lineUVScale;
		
		if(mesh != null) {
			DestroyImmediate (mesh, true);
			mesh = null;
		}
		mesh =  BMTool.CreateBoundMeshFromRect(rc, ln, rd, un, LineOffset.Centered);
		
		GetComponent<MeshFilter>().sharedMesh = mesh;
	}

	public void AnimateTex ()
	{
		StartCoroutine (coTexOffset ());
	}

	IEnumerator coTexOffset ()
	{
		while(true) {
			// Writes to the shared material, so every renderer using it scrolls too; the offset
			// repeats each second of Time.time.
			GetComponent<Renderer>().sharedMaterial.SetTextureOffset("_MainTex", new Vector2(-(Time.time%1),0));
			yield return null;
		}
	}
}
