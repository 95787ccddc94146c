/*
 * Adds owner identity and mass and nickname labels, each with a shadow, to a deformable cell.
 * RefreshTextVisiblity decides what to show from the owner, the mass booster or ownership, the
 * nickname and the camera's visibility checks. The render order keeps the shadow at order+1 and
 * the text at order+2 above the body. Use the three-argument Init so OwnerId is set.
 */
using UnityEngine;


public class PlayerController : DeformableController
{
    public int OwnerId = -1;
    public TextMesh MassText;
    public TextMesh MassTextShadow;
    public TextMesh NickText;
    public TextMesh NickTextShadow;
    public bool isMe
    {
        get
        {
            // Compares with the local player's id from GameBoard.
            return OwnerId == GameBoard.playerId;
        }
    }
    public bool isMyspectrateTarget
    {
        get
        {
            return GameBoard.isSpectrator && OwnerId == GameBoard.spectratePlayerId;
        }
    }

    #region texts
    private Renderer massTextRender;
    private Renderer massTextShadowRender;
    private Renderer nickTextRender;
    private Renderer nickTextShadowRender;
    private bool massShowBooster = false;
    private bool noNick = false;
    #endregion

    #region unity
    protected override void Awake()
    {
        base.Awake();
        massTextRender = MassText.GetComponent<Renderer>();
        massTextShadowRender = MassTextShadow.GetComponent<Renderer>();
        nickTextRender = NickText.GetComponent<Renderer>();
        nickTextShadowRender = NickTextShadow.GetComponent<Renderer>();
    }
    #endregion

    public void Init(int objId, int ownerId, int mass)
    {
        base.Init(objId, mass);
        OwnerId = ownerId;
        if (MassText.gameObject.activeSelf) // mass text might get disabled by other option
            MassText.text = MassTextShadow.text = Mass.ToString();
        massShowBooster = GameBoard.accInfo.isShowMass();
        // Your own or spectated cell starts visible regardless of culling.
        _visible = isMe || isMyspectrateTarget;
        ResortRenderOrder(0);
    }

    public override void AddMass(int mass)
    {
        base.AddMass(mass);
        if (MassText.gameObject.activeSelf) // mass text might get disabled by other option
            MassText.text = MassTextShadow.text = Mass.ToString();
    }

    public void SetNick(string nick, Color color)
    {
        if (nick != null)
        {
            NickText.text = NickTextShadow.text = nick;
            NickText.color = color;
            MassText.color = color;
        }
        // A null nick hides the nickname and leaves the previous text and colours unchanged.
        noNick = (nick == null);
        RefreshTextVisiblity();
    }

    public void SetMassShowBooster(bool show)
    {
        massShowBooster = show;
        RefreshTextVisiblity();
    }

    public override void Stop()
    {
        base.Stop();
        // OwnerId -1 makes RefreshTextVisiblity hide every label.
        OwnerId = -1;
        RefreshTextVisiblity();
    }

    public override void ResortRenderOrder(int order)
    {
        // Repeats the base check so that text visibility is not recomputed when the order has not
        // changed.
        if (currentSortingOrder == order)
            return;
        base.ResortRenderOrder(order);
        RefreshTextVisiblity();
        // Inactive labels keep their old order until they are shown again.
        if (MassText.gameObject.activeSelf)
        {
            massTextRender.sortingOrder = order + 2;
            massTextShadowRender.sortingOrder = order + 1;
        }
        if (NickText.gameObject.activeSelf)
        {
            nickTextRender.sortingOrder = order + 2;
            nickTextShadowRender.sortingOrder = order + 1;
        }

    }

    /// <summary>
    /// Hiding is refused for your own or spectated cell, while showing always passes through.
    /// </summary>
    public override void SetVisible(bool vis)
    {
        //do not hide player if it's me
        if (!vis && (isMe || isMyspectrateTarget))
            return;
        base.SetVisible(vis);
    }

    private void RefreshTextVisiblity()
    {
        if (OwnerId == -1)
        {
            HideAll(true);
            return;
        }
        bool showMass = massShowBooster || isMe;
        bool showNick = !noNick;
        showMass = showMass && CameraWorldRaycaster.IsMassVisible(this);
        showNick = showNick && CameraWorldRaycaster.IsNickVisible(this);
        HideMass(!showMass);
        HideNick(!showNick);
    }

    private void HideAll(bool hide)
    {
        HideNick(hide);
        HideMass(hide);
    }

    private void HideNick(bool hide)
    {
        // Returns when the label is already in the requested state, e.g. hide true with the label
        // already inactive.
        if (NickText.gameObject.activeSelf != hide)
            return;
        NickText.gameObject.SetActive(!hide);
        NickTextShadow.gameObject.SetActive(!hide);
    }

    private void HideMass(bool hide)
    {
        if (MassText.gameObject.activeSelf != hide)
            return;
        MassText.gameObject.SetActive(!hide);
        MassTextShadow.gameObject.SetActive(!hide);
        // AddMass skips inactive text, so the value is refreshed whenever the label is shown.
        if (!hide)
            MassText.text = MassTextShadow.text = Mass.ToString();
    }

    public void ShowMass(bool val)
    { // controller by settings
        HideMass(!val);
    }
}
