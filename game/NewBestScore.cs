/*
 * Plays a pooled pop-up animation. The image scales in from zero and holds, then at two seconds
 * grows to 1.4 times its size while fading out. When the fade completes, the object goes back to
 * the pool and the stored Hexa is told to show its new best.
 */
using UnityEngine;
using Holoville.HOTween;

public class NewBestScore : BMRecycler
{
    public SpriteRenderer image;
    const float ANIMATION_SEC = 0.5f;
    const float ANIMATION_SEC2 = 0.3f;
    
    Hexa hexa;

    public void Show(float _scale, Hexa _hexa)
    {
        hexa = _hexa;
        // Restores full opacity, because the previous run's fade leaves a reused instance at alpha
        // 0.
        SetColor(Color.white);
        Animate(_scale, EaseType.EaseOutBack);
    }

    void SetColor(Color _color)
    {
        image.color = _color;
    }

    void Animate(float _scale, EaseType easeType)
    {
        image.transform.localScale = Vector3.zero;
        
        Sequence sequence = new Sequence();
        TweenParms parms = new TweenParms()
            .Prop("localScale", Vector3.one * _scale)
            .Ease(easeType);

        sequence.Insert(0f, HOTween.To(image.transform, ANIMATION_SEC, parms));
        
        parms = new TweenParms()
            .Prop("localScale", Vector3.one * _scale * 1.4f)
            .Ease(EaseType.EaseInOutBack)
            .OnComplete(delegate()
        {
            BMPool.Abandon(gameObject);
        });
        // Both later tweens start at 2 seconds, so the image stays at full scale for 1.5 seconds
        // after the 0.5 second intro.
        sequence.Insert(2f, HOTween.To(image.transform, 0.4f, parms));
        
        var c = image.color;
        parms = new TweenParms()
            .Prop("color", new Color(c[0],c[1],c[2],0.0f))
            .Ease(EaseType.Linear)
            .OnComplete(delegate()
            {
                BMPool.Abandon(gameObject);
                hexa.ShowNewBest();
            });
        sequence.Insert(2f, HOTween.To(image, 0.4f, parms));
        sequence.Play();
    }
}
