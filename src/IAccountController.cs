/*
 * One social sign-in (Facebook, Google Play, Game Center, Twitter, VK) as the settings rows see it.
 */
public interface IAccountController
{
    bool IsLinked();
    void LoadLastSession(GameAccountInfo data);
    void SignOut();
    string GetUserName();
    string GetUserId();
}
