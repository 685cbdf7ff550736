/*
 * Counts an integer field up or down to a target with a tween and rewrites the label on every
 * step.
 */
using UnityEngine;
using Holoville.HOTween;
using BMCommon;

public class CountAnimation : MonoBehaviour {

	[HideInInspector]
	public int num = 0;

	public numericType type = numericType.INT;

	public enum numericType {
		INT,
		FLOAT,
	};

	public tk2dTextMesh text;

	public Sequence Do (int target, float durationSec = 0.5f)
	{
		// Completing the earlier count first makes a new count start from that count's final
		// value.
		HOTween.Complete (gameObject.GetInstanceID() + "_COUNT_ANIMATION");

		Sequence seq = new Sequence(new SequenceParms().Id(gameObject.GetInstanceID() + "_COUNT_ANIMATION"));

		TweenParms parms = new TweenParms().Prop("num", target).OnUpdate(()=>{
			UpdateText();
		}).OnComplete(()=>{
			num = target;
		});

		seq.Insert (0, HOTween.To (this, durationSec, parms));
		seq.Play ();

		return seq;
	}

	void UpdateText ()
	{
		switch (type) {
		case numericType.INT:
			text.text = num.ToString();
			break;

		case numericType.FLOAT:
			// num is an int, so the FLOAT mode always shows a zero tenth, for example 42 as 42.0.
			text.text = num.ToString ("N1");
			break;
		}
	}

	public void Reset ()
	{
		// Only the value is cleared; the label keeps its text until the next update.
		num = 0;
	}
}
