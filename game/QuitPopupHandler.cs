/// <summary>
/// Quit confirmation. Quit logs a stage-end event and exits the application, while PlayOn and
/// escape just close the popup with false. The play scene's callback ignores the result and only
/// clears its open-popup flag.
/// </summary>
public class QuitPopupHandler : UnityEngine.MonoBehaviour, IPopupWnd
{
    [UnityEngine.SerializeField]
    UnityEngine.Camera cam;
    [UnityEngine.SerializeField]
    UnityEngine.GameObject curtain;

    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
    }

    public void OnLeavePopup()
    {
    }

    void OnEscape()
    {
        Scene.ClosePopup("QuitPopup", false);
    }

    // button actions
    void OnClickQuit()
    {
        BMSoundHelper.Play("button");
        // play log : 게임 종료
            DWATTHelper.endStageEvent(false);
        
        // Unity ignores Application.Quit in the editor, so there the popup stays open.
        UnityEngine.Application.Quit();
    }

    void OnClickPlayOn()
    {
        BMSoundHelper.Play("button");
        Scene.ClosePopup("QuitPopup", false);
    }
}
