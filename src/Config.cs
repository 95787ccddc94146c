/*
 * Holds compile-time and static settings shared across the game: store selection, nick and clan
 * colours, UI timing values, external store and social links, and limits.
 */
using UnityEngine;

public static class Config
{
  public enum StoreType
  {
    Google,
    Amazon
  };

  public const StoreType STORE_TYPE = StoreType.Google;
  public const int BUNDLE_CODE = 19;

  public static readonly Color CLAN_OFFLINE_NICK = new Color(0.3f, 0.3f, 0.3f, 1f);
  public static readonly Color32 CHAT_NICK_COLOR = new Color32(17, 109, 0, 255);
  public static readonly Color32 MY_NICK_COLOR = new Color32(0, 86, 255, 255);
  public static readonly Color32 FRIEND_NICK_COLOR = new Color32(0, 130, 0, 255);
  public static readonly Color NORMAL_NICK_COLOR = Color.black;

  public const float CLICK_DELAY = 0.35f;
  public const float VERTEX_OFFSET_DURATION = 0.2f;
  public const float DEFORMATION_CALCULATION_DELAY = 0.06f;


  public const string MARKET_LINK = "market://details?id=example.app.game";
  public const string AMAZON_LINK = "http://www.amazon.com/gp/mas/dl/android?p=example.app.game";
  public const string VK_LINK = "https://vk.com/example_game";
  public const string FB_LINK = "https://www.facebook.com/ExampleGame";

  public const int UNLOCK_TIME = 28800;
  /// <summary>
  /// Unlike the const values here, these limits are non-readonly statics, so they can be reassigned
  /// at run time.
  /// </summary>
  public static int MASS_SKIN_LIMIT = 150;
  public static int COINS_LIMIT = 100;


  public const int CLAN_MIN_PLAYER_LEVEL = 5;
  public static int COINS_VIDEO_PER_DAY = 6;

  /// <summary>
  /// These strings are colour names or hex codes, usable directly in rich-text color tags, as
  /// FriendRequestPanel does with CLAN_COLOR_REQUEST.
  /// </summary>
  public const string CLAN_COLOR_CHAT = "black";
  public const string CLAN_COLOR_REQUEST = "#555555";
  public const string CLAN_COLOR_FIELD = "#CCCCCC";
  public const string CLAN_COLOR_LEADER = "#333333";
}
