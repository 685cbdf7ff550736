/*
 * Shows a sprite banner for a start cue, a line-clear word or a perfect clear, then scales it in,
 * holds it and fades it out. Each public Show sets the sprite and then resets the color to white
 * before animating, because the animation reads image.color to build its fade target. The
 * line-clear variant also pulls the banner back inside the camera's horizontal view. Both
 * animation paths end by passing the object to BMPool.Abandon.
 */
using UnityEngine;
using Holoville.HOTween;

public class WordEffect : BMRecycler {

	const float ANIMATION_SEC = 0.5f;
	const float ANIMATION_SEC2 = 0.4f;

	public tk2dSprite image;

	/// <summary>
	/// Word pools keyed by cleared line count; SetWord picks one and prefixes "text_" to form a
	/// sprite name.
	/// </summary>
	string[] WORDS1 = new string[]{"nice", "great", "good"};
	string[] WORDS2 = new string[]{"super", "lovely"};
	string[] WORDS3 = new string[]{"fantastic", "goodjob"};

	public void Show(float _scale) {
		image.SetSprite("text_start");
		SetColor(Color.white);
		AnimateLong(_scale, EaseType.EaseOutBack);
	}

	public void Show(int _removedLineCount, float _scale) {
		SetWord(_removedLineCount);
		SetColor(Color.white);
		CheckAndFixOutOfCameraBounds();	// 좌우 화면 벗어나면 다시 넣어준다
		Animate(_scale, EaseType.EaseOutBack);
	}

	public void ShowPerfect(float _scale) {
		image.SetSprite("text_perfect");
		SetColor(Color.white);
		Animate(_scale, EaseType.EaseOutBack);
	}

	void SetWord(int _removedLineCount) {
		// Any count other than 2 or 3 (0, 1, 4 or more) falls to WORDS3. Int Random.Range excludes
		// its upper bound, so the index stays valid; a count of 3 gives "text_super" or
		// "text_lovely".
		string word;

		// 2줄은 "nice", "great", "good" 중 하나
		// 3줄은 "super", "lovely" 중 하나
		// 그 외에는 "fantastic", "goodjob" 중 하나

		if(_removedLineCount == 2) {
			word = WORDS1[Random.Range(0, WORDS1.Length)];
		} else if(_removedLineCount == 3) {
			word = WORDS2[Random.Range(0, WORDS2.Length)];
		} else {
			word = WORDS3[Random.Range(0, WORDS3.Length)];
		}

		image.SetSprite(string.Format("text_{0}", word));
	}

	void SetColor(Color _color) {
		image.color = _color;
	}

	void CheckAndFixOutOfCameraBounds() {
		Bounds bounds = Scene.GetRenderBound(gameObject);
		float cameraHorizontalEnd = Scene.SceneCamera.ViewportToWorldPoint(Vector3.right).x;
		float cameraHorizontalBegin = Scene.SceneCamera.ViewportToWorldPoint(Vector3.zero).x;
		float maxX = bounds.max.x;
		float minX = bounds.min.x;

		Vector3 localPosition = transform.localPosition;
		// Only one side is corrected. A right edge at 5.3 against a view edge of 5.0 moves x left
		// by 0.3. A left edge at -5.2 against -5.0 moves it right by 0.2.
		if(maxX > cameraHorizontalEnd) {
			localPosition.x -= maxX - cameraHorizontalEnd;
		} else if(minX < cameraHorizontalBegin) {
			localPosition.x -= minX - cameraHorizontalBegin;
		}
		localPosition.z = 0;

		transform.localPosition = localPosition;
	}

	/// <summary>
	/// The banner pops from zero to _scale over 0.5s. At 1.5s it grows to 1.4 times _scale while
	/// fading to transparent over 0.4s, finishing at 1.9s.
	/// </summary>
	void Animate(float _scale, EaseType easeType) {
		transform.localScale = Vector3.zero;

		Sequence seq = new Sequence();

		TweenParms parms = new TweenParms()
			.Prop("localScale", Vector3.one * _scale)
			.Ease(easeType);
		seq.Insert(0, HOTween.To(transform, ANIMATION_SEC, parms));

		parms = new TweenParms()
			.Prop("localScale", Vector3.one * _scale * 1.4f)
			.Ease(EaseType.EaseInOutBack)
			.OnComplete(() => {
				BMPool.Abandon(gameObject);
			});
		seq.Insert(1.5f, HOTween.To(transform, ANIMATION_SEC2, parms));

		// Keeps the current RGB so only alpha fades.
		Color color = image.color;
		parms = new TweenParms()
			.Prop("color", new Color(color[0], color[1], color[2], 0f))
			.Ease(EaseType.Linear)
			.OnComplete(() => {
				BMPool.Abandon(gameObject);
			});
		seq.Insert(1.5f, HOTween.To(image, ANIMATION_SEC2, parms));

		seq.Play();
	}

	/// <summary>
	/// Same timeline as Animate; only the ease of the second scale tween differs.
	/// </summary>
	void AnimateLong(float _scale, EaseType easeType) {
		transform.localScale = Vector3.zero;

		Sequence seq = new Sequence();

		TweenParms parms = new TweenParms()
			.Prop("localScale", Vector3.one * _scale)
			.Ease(easeType);
		seq.Insert(0, HOTween.To(transform, ANIMATION_SEC, parms));

		parms = new TweenParms()
			.Prop("localScale", Vector3.one * _scale * 1.4f)
			.Ease(EaseType.EaseOutBack)
			.OnComplete(() => {
				BMPool.Abandon(gameObject);
			});
		seq.Insert(1.5f, HOTween.To(transform, ANIMATION_SEC2, parms));

		Color color = image.color;
		parms = new TweenParms()
			.Prop("color", new Color(color[0], color[1], color[2], 0f))
			.Ease(EaseType.Linear)
			.OnComplete(() => {
				BMPool.Abandon(gameObject);
			});
		seq.Insert(1.5f, HOTween.To(image, ANIMATION_SEC2, parms));

		seq.Play();
	}
}
