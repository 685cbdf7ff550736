/*
 * A pooled "+score" label. It grows to 1.5 times its scale over 0.2 s, fades out over 0.4 s
 * starting at 1 s, and then returns itself to the pool.
 */
using UnityEngine;
using Holoville.HOTween;

public class ScoreEffectLine : BMRecycler {
	const float ANIMATION_SEC = 0.2f;
	const float ANIMATION_SEC2 = 0.4f;
	public tk2dTextMesh label;

	public void Show(int _score, float _scale) {
		SetLabel (_score);
		SetColor (Color.white);
		SetScale (_scale);
		Animate ();
	}
	
	private void SetLabel(int _score) {
		label.text = string.Format ("+{0}", _score);
	}

	private void SetColor(Color _color) {
		label.color = _color;
	}

	private void SetScale(float _scale) {
		transform.localScale = Vector3.one * _scale;
	}

	/// <summary>
	/// Shifts the label by the amount its render bounds pass a camera edge. For example, a right
	/// edge at 5.3 against a view edge at 5 moves it 0.3 left. Z is reset to 0.
	/// </summary>
	private void CheckAndFixOutOfCameraBounds() {
		Bounds bound = Scene.GetRenderBound (gameObject);
		float right = Scene.SceneCamera.ViewportToWorldPoint (Vector3.right).x;
		float left = Scene.SceneCamera.ViewportToWorldPoint (Vector3.zero).x;

		float boundRight = bound.max.x;
		float boundLeft = bound.min.x;

		Vector3 localPos = transform.localPosition;
		if (boundRight > right) {
			localPos.x -= (boundRight - right);
		} else if (boundLeft < left) {
			localPos.x -= (boundLeft - left);
		}
		localPos.z = 0;

		transform.localPosition = localPos;
	}

	private void Animate() {
		// Every instance uses the fixed id 1, so showing a label completes whatever sequence is
		// running under that id.
		HOTween.Complete (1);
		Sequence sq = new Sequence (new SequenceParms ().IntId (1));

		TweenParms p = new TweenParms ().
			Prop ("localScale", transform.localScale * 1.5f)
			.Ease(EaseType.EaseOutCubic);
		sq.Insert (0, HOTween.To (transform, ANIMATION_SEC, p));
		
		// Alpha is cleared while RGB is kept, so only the opacity fades.
		Color color = label.color;
		p = new TweenParms ().
			Prop ("color", new Color (color [0], color [1], color [2], 0))
				.Ease(EaseType.Linear)
				.OnComplete(()=> 
			        {
						BMPool.Abandon(gameObject);
					});

		sq.Insert (1, HOTween.To (label, ANIMATION_SEC2, p));
		sq.Play ();
	}
}
