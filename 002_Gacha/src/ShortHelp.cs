/*
 * Builds a one-line scrolling help banner from a window sprite and a scrolling text strip, both
 * children of one GameObject. Create hangs it under a root; Awake builds the children, then
 * SetText and SetYPos set content and placement, and UpdateView passes updates on to the text.
 */
using UnityEngine;

public class ShortHelp : MonoBehaviour
{
    private ScrollText m_Text;
    private MenuSprite m_Window;

    public static ShortHelp Create(GameObject root)
    {
        ShortHelp component = new GameObject("ShortHelp").AddComponent<ShortHelp>();
        component.transform.parent = root.transform;
        component.transform.localPosition = new Vector3(0f, 0f, 0f);
        return component;
    }

    private void Awake()
    {
        this.m_Text = MenuSceneBase.InstantiateScrollText().GetComponent("ScrollText") as ScrollText;
        this.m_Text.transform.parent = base.gameObject.transform;
        // The text sits at z -5 and the window at z 0, keeping them on separate depths.
        this.m_Text.transform.localPosition = new Vector3(0f, 0f, -5f);
        this.m_Window = MenuSceneBase.InstantiateMenuSsSprite().GetComponent("MenuSprite") as MenuSprite;
        this.m_Window.transform.parent = base.gameObject.transform;
        this.m_Window.transform.localPosition = new Vector3(0f, 0f, 0f);
        this.m_Window.ChangeAnime("ssa/Menu/Common/assets/alert_waku_anime_1_ssa", 1);
        // A 590 by 30 view area, centred on the object.
        this.m_Text.SetViewWidth(590f);
        this.m_Text.SetViewHeight(30f);
        this.m_Text.SetViewPos(new Vector2(0f, 0f));
    }

    public void SetText(string str)
    {
        this.m_Text.SetText(str);
        // InitPosition runs after SetText, so it acts on the new string.
        this.m_Text.InitPosition();
    }

    public void SetYPos(float y)
    {
        Vector3 position = new Vector3(0f, y, 0f);
        this.m_Window.transform.localPosition = position;
        this.m_Text.SetViewPos(position);
        // The window and view move to (0, y); the text starts at x -290, just inside the left edge
        // of the 590-wide view. For example, SetYPos(100) gives text position (-290, 100, 0).
        position.x = -290f;
        this.m_Text.SetPosition(position);
    }

    public void SetVisible(bool flg)
    {
        // Deactivating the object also hides both children.
        base.gameObject.SetActive(flg);
    }

    public void SetScrollPause(bool pause)
    {
        this.m_Text.SetScrollPause(pause);
    }

    public void SetMovingFlg(bool flg)
    {
        this.m_Text.SetTextAreaMoving(flg);
    }

    public void UpdateView()
    {
        this.m_Text.UpdateView();
    }
}
