/*
 * Opens an in-app web view over the area of a UI sprite, loads a URL and shows the back and
 * forward buttons only when the page history allows them. The callbacks given to Init send
 * JavaScript messages and load completion to ResetButtons, and errors to OnError. Closing runs the
 * caller's close delegates before closing the UI object.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/InApp WebView Ctrl")]
public class TM_InAppWebViewCtrl : TM_SimpleComp
{
    protected enum TM_WebViewPageButton { Back = 0, Forward, Close, Count };

    [SerializeField] protected WebViewObject m_vWebViewObject = null;
    [SerializeField] protected UISprite m_vWebArea = null;
    [SerializeField] protected GameObject[] m_vMovePageButtons = null;

    protected EventDelegate[] m_vOnClose = null;
    protected bool m_IsLoaded = false;

    public void ResetWebView(string strURL, EventDelegate[] vOnClose)
    {
        // Returns without showing anything when the web view, the area sprite or the URL is
        // missing.
        if(null == m_vWebViewObject || null == m_vWebArea || string.IsNullOrEmpty(strURL))
            return;

        m_vWebViewObject.Init(
            (msg) =>
            {
                OnFromJS(msg);
            },
            false,
            "Mozilla/5.0 (iPhone; CPU iPhone OS 7_1_2 like Mac OS X) AppleWebKit/537.51.2 (KHTML, like Gecko) Version/7.0 Mobile/11D257 Safari/9537.53",
            (msg) =>
            {
                OnError(msg);
            },
            (msg) =>
            {
                OnLoaded(msg);
            },
            true);

        // This is a target display size (in display pixel size).
        Vector2 vDisplaySize = new Vector2(
            m_vWebArea.root.activeHeight * Screen.width / Screen.height,
            m_vWebArea.root.activeHeight);

        // position
        Vector2 screenPos = new Vector2(
                (this.transform.localPosition.x + m_vWebArea.transform.localPosition.x) * Screen.width / vDisplaySize.x,
                -(this.transform.localPosition.y + m_vWebArea.transform.localPosition.y) * Screen.height / vDisplaySize.y);

        // size
        vDisplaySize.y = (float)Screen.height * m_vWebArea.height / vDisplaySize.y;
        // Converts UI units to screen pixels. The UI is activeHeight units tall and activeHeight *
        // width / height units wide, so activeHeight 720 on a 1920x1080 screen gives 1280 units of
        // width. A 600-unit-high area then becomes 1080 * 600 / 720 = 900 pixels. The position is
        // scaled the same way, with y negated.
        vDisplaySize.x = (float)Screen.width * m_vWebArea.width / vDisplaySize.x;

        // Move webview to the center of specified position with its size.
        m_vWebViewObject.SetCenterPositionWithScale(screenPos, vDisplaySize);
        // The URL is loaded only after the size and position are set, and the view is made visible
        // afterwards.
        m_vWebViewObject.LoadURL(strURL);
        m_vWebViewObject.SetVisibility(true);

        // The close delegates are kept for DoCLOSE.
        m_vOnClose = vOnClose;
        m_IsLoaded = false;
    }

    private void OnFromJS(string strMSG)
    {
        this.ResetButtons();
    }

    private void OnError(string strMSG)
    {
        // Shows the error text in a one-button message box and closes this UI; the close delegates
        // are not run on this path.
        TM_UIBase.a_vCurrentUI.MessageBox(
                    TM_MBType.OneButton,
                    strMSG,
                    new string[] { "text_key_ui_ok" },
                    new EventDelegate[1][] { null },
                    true);

        TM_UIBase.a_vCurrentUI.CloseUI(base.gameObject);
    }

    private void OnLoaded(string strMSG)
    {
       this.ResetButtons();
    }

    private void ResetButtons()
    {
        if (null == m_vMovePageButtons || m_vMovePageButtons.Length <= (int)TM_WebViewPageButton.Back)
            return;

        // Each page button is shown only while the web view reports that it can navigate in that
        // direction.
        m_vMovePageButtons[(int)TM_WebViewPageButton.Forward].SetActive(m_vWebViewObject.CanGoForward());

        m_vMovePageButtons[(int)TM_WebViewPageButton.Back].SetActive(m_vWebViewObject.CanGoBack());
    }

    public void DoForward()
    {
        m_vWebViewObject.GoForward();

        // Buttons are refreshed right after each navigation call as well as when a page finishes
        // loading.
        this.ResetButtons();
    }

    public void DoBack()
    {
        m_vWebViewObject.GoBack();

        this.ResetButtons();
    }

    public void DoCLOSE()
    {
        // The caller's delegates run before the UI is closed.
        this.ExecDelegates(m_vOnClose);
        TM_UIBase.a_vCurrentUI.CloseUI(base.gameObject);
    }
}
