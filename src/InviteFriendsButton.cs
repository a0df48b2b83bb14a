/*
 * Sends an invitation through one chosen share service by opening a URL. Start checks whether that
 * service can be used: SMS support, an app installed under the given bundle ID, or not Fire TV for
 * email. If the check fails, or the service matches no case, Disable ghosts the icon and makes the
 * Buttons on the object unclickable. Click loads the body text from Resources and fills in its
 * placeholders. It then opens the URL that CustomUrlSchemeAndroid builds for the service.
 */
using UnityEngine;

public class InviteFriendsButton : Button
{
    public Renderer iconRenderer;

    public Material iconNormal;
    public Material iconGhosted;

    public ShareService service;

    public string redirectURL = "http://invite.example/customurl.html";
    public string webRedirectURL = "http://invite.example/mailto.html";

    public string inviteSubject = "Invite to Knightflight";
    public string textFileInRessources = "InviteBody";

    public string whatsAPPBundleID = "com.whatsapp";
    public string facebookMessengerBundleID = "com.facebook.orca";
    public string skypeBundeID = "com.skype.raider";

    public string AmazonFireTVModel = "Amazon AFTB";

    public override void Start()
    {
        base.Start();

        switch (service)
        {
            case ShareService.sms:
                if (!AppInstallationChecker.IsSMSAvailable())
                    Disable();
                break;
            case ShareService.whatsapp:
                if (!AppInstallationChecker.IsInstalled(whatsAPPBundleID))
                    Disable();
                break;
            case ShareService.email:
                if (ButtonRotation.IsFireTV)
                {
                    Disable();
                }
                else
                {
                    // Only the email case sets Clickable to true here; the others leave it as the
                    // base class set it.
                    Clickable = true;
                }
                break;
            case ShareService.facebookMessenger:
                if (!AppInstallationChecker.IsInstalled(facebookMessengerBundleID))
                    Disable();
                break;
            case ShareService.skype:
                if (!AppInstallationChecker.IsInstalled(skypeBundeID))
                    Disable();
                break;
            default:
                Disable();
                break;
        }
    }

    private void Disable()
    {
        // GetComponents<Button> also returns this component, because this class is a Button.
        var buttons = gameObject.GetComponents<Button>();
        foreach (var button in buttons)
        {
            button.Clickable = false;
        }
        Clickable = false;

        iconRenderer.material = iconGhosted;
    }

    public override void Click()
    {
        // get invite body
        TextAsset txt = Resources.Load(textFileInRessources) as TextAsset;
        // The asset named by textFileInRessources must exist as a TextAsset; otherwise txt is null
        // here.
        string body = txt.text;

        // link containing the encrypted proof for the target
        string encLink = redirectURL + "?" + AESEncryptor.Encrypt("id=simple" + LocalPlayer.ID + ";name="
            + LocalPlayer.Name);

        // insert link and other stuff
        body = body.Replace("/link", encLink);
        // The link inserted above is redirectURL, "?" and the encrypted string
        // "id=simple<ID>;name=<Name>". The name, coin count and total score follow, with every
        // occurrence replaced.
        body = body.Replace("/name", LocalPlayer.Name);
        body = body.Replace("/gemcount", LocalPlayer.Coins.ToString());
        body = body.Replace("/points", LocalPlayer.TotalScore.ToString());

        // Stays empty if service matches no case below.
        string url = string.Empty;

        switch (service)
        {
            case ShareService.sms:
                url = CustomUrlSchemeAndroid.GetSMSURL(body);
                break;
            case ShareService.whatsapp:
                url = CustomUrlSchemeAndroid.GetWhatsAppURL(body);
                break;
            case ShareService.email:
                url = CustomUrlSchemeAndroid.GetMailURL(body, inviteSubject);
                break;
            case ShareService.skype:
                url = CustomUrlSchemeAndroid.GetSkypeURL(body);
                break;
            case ShareService.facebookMessenger:
                url = CustomUrlSchemeAndroid.GetFacebookMessengerURL(body);
                break;
        }

        // Called before OpenURL, since opening the URL hands focus to another app.
        QuitOnLoseFocus.AllowOneLoseFocusWithoutQuit();
        Application.OpenURL(url);
    }
}
