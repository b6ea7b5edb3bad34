/*
 * Routes game requests for ads, analytics events and in-app purchases to native code. On Android,
 * calls go by method name to the current activity of the Unity player through AndroidJavaObject;
 * when Is4Ios is set, most methods instead call MetaUnity.invokeMeta with a MetaId value and,
 * where needed, a JSON string from MetaUnity.JsonStr. Methods that start an ad or purchase store
 * the caller's callbacks in fields, and the on… handlers, each taking one raw string, later run
 * them and clear some or all. A per-day counter in PlayerPrefs limits rewarded video plays.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class Aux_UnityAndroid : MonoBehaviour
{       
    /// <summary>
    /// Page keys, such as the pageTime argument of showAdInter.
    /// </summary>
    public static readonly string PAGE_MAIN = "main";
    public static readonly string PAGE_HOME = "home";
    public static readonly string PAGE_PAUSE = "pause";
    public static readonly string PAGE_EXIT = "exit";
    public static readonly string PAGE_SWITCHIN = "switchin";
    public static readonly string PAGE_APPOUT = "appout";
    public static readonly string PAGE_SUCCESS = "success";
    public static readonly string PAGE_FAIL = "fail";
    


    /// <summary>
    /// Store product IDs to pass to iapBuy.
    /// </summary>
    public static readonly string product_coin1 = "com.lorrofen.candycruise.coin100";
    public static readonly string product_coin2 = "com.lorrofen.candycruise.coin550";
    public static readonly string product_coin3 = "com.lorrofen.candycruise.coin1200";
    public static readonly string product_coin2650 = "com.lorrofen.candycruise.coin2650";
    public static readonly string product_coin6800 = "com.lorrofen.candycruise.coin6800";
    public static readonly string product_package1 = "com.lorrofen.candycruise.package1";
    public static readonly string product_noads = "com.lorrofen.candycruise.noads";
    /// <summary>
    /// Values for the ID argument of umengBonus_Gold.
    /// </summary>
    public static readonly int BonusID_Gold_System  = 1;
    public static readonly int BonusID_Gold_Daily = 2;
    public static readonly int BonusID_Gold_GoldPack = 3;
    public static readonly int BonusID_Gold_StarPack = 4;
    public static readonly int BonusID_Gold_WatchAds = 5;
    /// <summary>
    /// Indexes into productList: coin1 is 0, coin2 is 1, coin3 is 2.
    /// </summary>
    public enum eProduct : int
    {
        coin1, coin2, coin3
    }

    public static readonly string[] productList = new string[]
    {
        product_coin1, product_coin2, product_coin3    
    };

    /// <summary>
    /// Cast to int on the Android path, so Fail goes out as -1; on iOS each state selects its own
    /// MetaId.
    /// </summary>
    public enum eUmengLevelState
    {
        Start = 0,
        Win = 1,
        Fail = -1
    }

    /// <summary>
    /// Ids passed to invokeMeta exactly as written.
    /// </summary>
    static class MetaId
    {
        public const int BANNER_AD = 5;
        public const int SHOW_BANNER_AD = 1;
        public const int HIDE_BANNER_AD = 2;
        public const int IMG_NATIVE_AD = 4194306;
        public const int SHOW_IMG_NATIVE_AD = 4194307;
        public const int HIDE_IMG_NATIVE_AD = 4194308;
        public const int FULLSCREEN_IMG_NATIVE_AD = 5242881;
        public const int SHOW_FULLSCREEN_IMG_NATIVE_AD = 5242882;
        public const int SHOW_INTER_AD = 1048578;
        public const int AWARD_AD = 2097153;
        public const int SHOW_AWARD_AD = 2097154;
        public const int AD_AWARDED = 2097156;
        public const int BANNER_NATIVE_AD = 3145729;
        public const int SHOW_BANNER_NATIVE_AD = 3145730;
        public const int HIDE_BANNER_NATIVE_AD = 3145731;
        public const int ON_COUNT_EVENT = 8388611;
        public const int ON_LEVEL_START = 8388612;
        public const int ON_LEVEL_WIN = 8388613;
        public const int ON_LEVEL_FAIL = 8388614;
        public const int ON_PLAYER_LEVEL = 8388615;
        public const int ON_PAY_RESULT = 8388616;
        public const int ON_GAIN_RESULT = 8388617;
        public const int ON_CONSUME_RESULT = 134217744;
        public const int RESTORE_PURCHASE_RECEIPT = 13631489;
        public const int BUY = 13631490;
    }

    /// <summary>
    /// Picks the MetaUnity path in every method that checks it; it starts false and no method here
    /// sets it.
    /// </summary>
    bool Is4Ios = false;
    AndroidJavaObject _androidObj;

    /// <summary>
    /// Fetches currentActivity from UnityPlayer on first use and caches it; on any other platform
    /// it returns null each time, which turns both call overloads into no-ops.
    /// </summary>
    AndroidJavaObject Android
    {
        get
        {
            if ( null == _androidObj )
            {
                AndroidJavaClass ajc = null;
                if (Application.platform == RuntimePlatform.Android)
                {   
                    ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");                    
                }

                if ( null == ajc ) return null;

               
                
                _androidObj = ajc.GetStatic<AndroidJavaObject>("currentActivity");                

            }

            return _androidObj;
        }
    }


    void onMsg( string rawStr )
    {
        DebugConsole.log( rawStr );
    }

    /// <summary>
    /// Returns default(T) (false, 0 or null) when there is no activity, as on any non-Android
    /// platform.
    /// </summary>
    public T call<T>(string funcName, params object[] args )
    {
        if ( null == Android ) return default(T);
        return Android.Call<T>(funcName,args);
    }

    public void call(string funcName, params object[] args )
    {
        if ( null == Android ) return;
        Android.Call(funcName, args);
    }

    /// <summary>
    /// On iOS a show request with no banner ad available hides the banner instead; isOnTop reaches
    /// only the Android call.
    /// </summary>
    public void showAdBanner( bool bShow, bool isOnTop = true )
    {
        if (Is4Ios)
        {
            if (bShow && MetaUnity.GetInstance().IfHasAds(MetaId.BANNER_AD))
            {
                MetaUnity.GetInstance().invokeMeta(MetaId.SHOW_BANNER_AD);
            }
            else
            {
                MetaUnity.GetInstance().invokeMeta(MetaId.HIDE_BANNER_AD);
            }
        }else
        {
            call( "showAdBanner", bShow, isOnTop);
        }
        
    }

    public float getAdIconKeepRatio()
    {
        return call<float>("getAdIconKeepRatio");
    }

    /// <summary>
    /// Reports whether the request went through: on iOS only a show with no ad available returns
    /// false; on Android a show returns the Java result and a hide always returns true. Size and
    /// position are sent only on Android.
    /// </summary>
    public bool showAdIcon( bool bShow, int width = 0, int height = 0, int x = -1, int y = -1 )
    {

        if (Is4Ios)
        {
            if (bShow)
            {
                if (MetaUnity.GetInstance().IfHasAds(MetaId.IMG_NATIVE_AD))
                {
                    MetaUnity.GetInstance().invokeMeta(MetaId.SHOW_IMG_NATIVE_AD);
                    return true;
                }
                else
                {
                    return false;
                }
                    
            }
            else
            {
                MetaUnity.GetInstance().invokeMeta(MetaId.HIDE_IMG_NATIVE_AD);
                return true;
            }
        }else
        {
            if ( bShow ) return call<bool>( "showAdIcon", width, height, x, y );
            else
            {
                call( "hideAdIcon" );
                return true;
            }
        }
    }

    public bool hasAdMore()
    {
        if (Is4Ios)
        {
            return MetaUnity.GetInstance().IfHasAds(MetaId.FULLSCREEN_IMG_NATIVE_AD);
        }
        else
        {
            return call<bool>("hasAdMore");
        }
        
    }

    /// <summary>
    /// The Android call runs on both paths; on iOS it finds no activity and does nothing.
    /// </summary>
    public void showAdMore( )
    {
        if ( Is4Ios )
        {
            MetaUnity.GetInstance().invokeMeta(MetaId.SHOW_FULLSCREEN_IMG_NATIVE_AD);
        }
        
        call( "showAdMore" );
    }

    public void showAdSelf()
    {
        call("showAdSelf");
    }

    /// <summary>
    /// Set by showAdInter and run once by onAdInterClosed, which then clears it; a second
    /// showAdInter before the close replaces it.
    /// </summary>
    System.Action _adInterFuncEnd;
    /// <summary>
    /// On iOS the page goes as JSON, and the following Java call then returns false because there
    /// is no activity.
    /// </summary>
    public bool showAdInter(string pageTime = "main",System.Action funcEnd = null )
    {
        _adInterFuncEnd = funcEnd;
        if (Is4Ios)
        {
            MetaUnity.GetInstance().invokeMeta(MetaId.SHOW_INTER_AD, MetaUnity.JsonStr("page", pageTime));
            
        }
        return call<bool>("showAdInter",pageTime);
    }

    public void onAdInterClosed(string rawStr)
    {
        if( null != _adInterFuncEnd  ) _adInterFuncEnd();
        _adInterFuncEnd = null;
    }

    public void cancelAdInterHome( )
    {
        call( "cancelAdInterHome" );
    }

    /// <summary>
    /// Reading compares DateTime.Now.DayOfYear with the stored day and, when they differ, stores
    /// the new day and refills to Vals.Inst._adVideoMax; e.g. last stored day 40, read on day 41,
    /// the count resets to the maximum.
    /// </summary>
    int rwAdsVideoLeft
    {
        get
        {
            int today = DateTime.Now.DayOfYear;
            int lastPlayDay = PlayerPrefs.GetInt( "lastPlayDay", 0 );

            if ( today != lastPlayDay )
            {
                PlayerPrefs.SetInt( "lastPlayDay", today );
                PlayerPrefs.SetInt( "rwAdsVideoLeft", Vals.Inst._adVideoMax );
            }

            return PlayerPrefs.GetInt( "rwAdsVideoLeft", Vals.Inst._adVideoMax );
        }
        // Writes without a bound, so the count can drop below zero; hasAdVideo treats anything
        // under 1 as none left.
        set{ PlayerPrefs.SetInt( "rwAdsVideoLeft", value ); }
    }

    /// <summary>
    /// With checkDay, returns false without asking native code once today's plays are used; false
    /// skips the limit.
    /// </summary>
    public bool hasAdVideo( bool checkDay = true )
    {
        if ( checkDay && rwAdsVideoLeft < 1 ) return false;
        if (Is4Ios)
        {
            return MetaUnity.GetInstance().IfHasAds(MetaId.AWARD_AD);
        }
        else
        {
            return call<bool>("hasAdVideo");
        }
        
        
    }
    /// <summary>
    /// Stored by showAdVideo; onAdVideoShown runs the first, onAdVideoClosed the second and
    /// onAdVideoNotFound the third.
    /// </summary>
    System.Action _adVideoFuncShowOk;
    System.Action _adVideoFuncEnd;
    System.Action _adVideoFuncCancel;
    /// <summary>
    /// Spends one daily play as soon as the video is requested, before any result arrives. On iOS a
    /// DOTween tween moving a local timer from 0 to 1 serves only as a delay of _adsVideoAwardDelay
    /// minus one second before AD_AWARDED is sent; a delay of 5 gives 4 seconds.
    /// </summary>
    public void showAdVideo(System.Action funcShown = null, System.Action funcEnd = null, System.Action funcCancel = null )
    {
        _adVideoFuncShowOk = funcShown;
        _adVideoFuncEnd = funcEnd;
        _adVideoFuncCancel = funcCancel;

        if (Is4Ios)
        {
            MetaUnity.GetInstance().invokeMeta(MetaId.SHOW_AWARD_AD);

            float timer = 0;
            DOTween.To(() => timer, x => timer = x, 1.0f, Vals.Inst._adsVideoAwardDelay - 1.0f).OnComplete(() => {
                MetaUnity.GetInstance().invokeMeta(MetaId.AD_AWARDED);
            });
        }
        else
        {
            call("showAdVideo");
        }

        rwAdsVideoLeft--;
    }

    void onAdVideoClick( string rawStr )
    {
    }

    /// <summary>
    /// Clears the shown and cancel callbacks but leaves the end callback set.
    /// </summary>
    public void onAdVideoClosed( string rawStr )
    {
        if ( null != _adVideoFuncEnd  ) _adVideoFuncEnd();
        _adVideoFuncShowOk = null;
        _adVideoFuncCancel = null;
    }

    void onAdVideoLoadSucceeded(string rawStr)
    {

    }

    /// <summary>
    /// Does not clear the callback, so a repeated message runs it again.
    /// </summary>
    public void onAdVideoShown(string rawStr)
    {
        if ( null != _adVideoFuncShowOk  ) _adVideoFuncShowOk();
    }

    /// <summary>
    /// Runs the cancel callback without clearing any field.
    /// </summary>
    void onAdVideoNotFound(string rawStr)
    {
        if ( null != _adVideoFuncCancel  ) _adVideoFuncCancel();
    }

    /// <summary>
    /// On iOS with a native banner available the arguments are ignored: the box is a square 0.9 of
    /// the screen width, sent with x1 under "y" and y1 under "x"; at 1080x1920, x1 = 960 - 540 =
    /// 420, y1 = 54, side 972. Otherwise the arguments go to Android.
    /// </summary>
    public void showAdNative( int width, int height, int x, int y )
    {
        if (Is4Ios && MetaUnity.GetInstance().IfHasAds(MetaId.BANNER_NATIVE_AD))
        {
            float x1 = Screen.height * 0.5f - Screen.width * 0.5f;
            float y1 = Screen.width * 0.05f;
            float width1 = Screen.width * 0.9f;
            float height1 = Screen.width * 0.9f;
            MetaUnity.GetInstance().invokeMeta(MetaId.SHOW_BANNER_NATIVE_AD, MetaUnity.JsonStr( "x", y1, "y", x1, "width", width1, "height", height1));
        }
        else
        {
            call("showAdNative", width, height, x, y);
        }
        

    }

    public void hideAdNative()
    {
        if (Is4Ios)
        {
            MetaUnity.GetInstance().invokeMeta(MetaId.HIDE_BANNER_NATIVE_AD);
        }else
        {
            call("hideAdNative");
        }
        

    }

    /// <summary>
    /// Shows a "main" interstitial only while M_GameData reports ads are on.
    /// </summary>
    void onScreenUnlock(string rawStr)
    {
        if ( M_GameData.GetIsPlayAds( ) )
        {
            showAdInter( "main" );
        }
    }

    /// <summary>
    /// Only cancels the home interstitial; unlike RestoreSuccess it neither changes the ads flag
    /// nor hides the banner.
    /// </summary>
    public void removeAds( )
    {
        cancelAdInterHome( );
    }

    /// <summary>
    /// On iOS the level name is the raw payload under the id for its state; an unlisted state sends
    /// nothing.
    /// </summary>
    public void umengLevel( string levelName, eUmengLevelState state )
    {
        if (Is4Ios)
        {
            switch (state)
            {
                case eUmengLevelState.Win: MetaUnity.GetInstance().invokeMeta(MetaId.ON_LEVEL_WIN, levelName); break;
                case eUmengLevelState.Start: MetaUnity.GetInstance().invokeMeta(MetaId.ON_LEVEL_START, levelName); break;
                case eUmengLevelState.Fail: MetaUnity.GetInstance().invokeMeta(MetaId.ON_LEVEL_FAIL, levelName); break;
                default: break;
            }
        }
        else
        {
            call("umengLevel", levelName, (int)state);
        }
    }

    public void umengPay( string Product )
    {
        if (Is4Ios)
        {
            MetaUnity.GetInstance().invokeMeta(MetaId.ON_PAY_RESULT, MetaUnity.JsonStr( "productName", Product));
        }else
        {
            call("umengPlayerPay", Product);
        }
        
    }

    /// <summary>
    /// On iOS ID and Golds go as JSON under the keys "ID" and "golds".
    /// </summary>
    public void umengBonus_Gold( int ID, int Golds )
    {
        if (Is4Ios)
        {
            MetaUnity.GetInstance().invokeMeta(MetaId.ON_GAIN_RESULT, MetaUnity.JsonStr("ID", ID, "golds", Golds));
        }else
        {
            call("umengBonus_Gold", ID, Golds);
        }
        
    }

    public void umengGoldCost( string Name, int Count, int Golds )
    {
        if (Is4Ios)
        {
            MetaUnity.GetInstance().invokeMeta(MetaId.ON_CONSUME_RESULT, MetaUnity.JsonStr("name", Name, "count", Count, "costs", Golds));
        }else
        {
            call("umengGoldCost", Name, Count, Golds);
        }

            
    }

    /// <summary>
    /// On iOS the level is sent as text.
    /// </summary>
    public void umengPlayerLevel(int playerLevel)
    {
        if (Is4Ios)
        {
            MetaUnity.GetInstance().invokeMeta(MetaId.ON_PLAYER_LEVEL, playerLevel.ToString() );
        }
        else
        {
            call("umengPlayerLevel", playerLevel);
        }
        
    }

    public void umengEvent_Count( string eventID )
    {

        if (Is4Ios)
        {
            MetaUnity.GetInstance().invokeMeta(MetaId.ON_COUNT_EVENT, eventID);
        }else
        {
            call("umengEvent_Count", eventID);
        }

    }

    

    /// <summary>
    /// Stores both callbacks, replacing those of any earlier purchase; onIapOk or onIapCancel later
    /// runs one and clears both.
    /// </summary>
    public void iapBuy( string productId, System.Action funcOk = null, System.Action funcCancel = null )
    {
        _iapFuncOk = funcOk;
        _iapFuncCancel = funcCancel;

        if (Is4Ios)
        {
            MetaUnity.GetInstance().invokeMeta(MetaId.BUY, MetaUnity.JsonStr( "productId", productId));
       }else
        {
            call("iapBuy", productId);
        }

    }

    System.Action _iapFuncOk;
    System.Action _iapFuncCancel;
    public void onIapOk( string rawStr )
    {
        DebugConsole.log( "iap ok " + rawStr );
        if( null != _iapFuncOk  ) _iapFuncOk( );
        _iapFuncOk = null;
        _iapFuncCancel = null;
    }

    /// <summary>
    /// After the cancel callback, shows an interstitial with the default "main" page if ads are
    /// still on.
    /// </summary>
    public void onIapCancel( string rawStr )
    {
        DebugConsole.log( "iap cancel " + rawStr );
        if( null != _iapFuncCancel  ) _iapFuncCancel( );
        _iapFuncOk = null;
        _iapFuncCancel = null;
        
        if ( M_GameData.GetIsPlayAds( ) )
        {
            showAdInter( );
        }
    }

    public void appExit( )
    {
        call( "appExit" );
    }

    public bool isIos()
    {
        return Is4Ios;
    }

    /// <summary>
    /// Does nothing unless Is4Ios is set.
    /// </summary>
    public void Restore()
    {
        if (!Is4Ios) return;
        MetaUnity.GetInstance().invokeMeta(MetaId.RESTORE_PURCHASE_RECEIPT, string.Empty);
    }

    /// <summary>
    /// Turns ads off in M_GameData, cancels the home interstitial and hides the banner, then
    /// refreshes the ads button of a shop found by its clone name; GameObject.Find sees active
    /// objects only, so a hidden shop is skipped.
    /// </summary>
    public void RestoreSuccess()
    {
        M_GameData.SetIsPlayAds(false);
        cancelAdInterHome();
        
        showAdBanner(false);
        GameObject shop = GameObject.Find("Shop(Clone)");
        if (shop != null)
        {
            shop.GetComponent<ShopManager>().refreshAdsBtn();
        }
        
    }
}
