/*
 * Client for the game's HTTP backend. Each public method starts a coroutine that builds a query
 * from the shared base address, an operate= fragment and &key= fragments, waits on a WWW request,
 * parses the JSON reply with LitJson, then writes results into the global M_GameData or passes a
 * string to a caller's callback. A reply counts as successful when its "res" field equals
 * M_Functions.Success. One hidden instance, kept across scene loads, hosts all requests. Challenge
 * upload chains into a level-info refresh that receives the caller's callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;

namespace WEBSERVER
{
    public class WebServerHelper : MonoBehaviour
    {
        /// <summary>
        /// Every request begins with this base address followed directly by one operate= fragment;
        /// the &amp;key= fragments assume that fragment is already present.
        /// </summary>
        string URL_HEAD = "http://game.example/service/userOperate?";

        /// <summary>
        /// Set only by _GetCollegeInfo from the reply's leakColleage code and read through
        /// getLeakCollege; it keeps its previous value when the code is not one of the three mapped
        /// ones.
        /// </summary>
        M_CollegeName m_LeakCollege;//漏题学院

        string Operate_Register = "operate=register";//注册

        string Operate_GetLevInfo = "operate=getLevInfo";
        string Operate_ChallengeInfo = "operate=setChallengeInfo";//挑战结果

        string Operate_GetColleageInfo = "operate=getColleageInfo";
        string Operate_JoinColleage = "operate=joinColleage";

        string Operate_LevelHoldInfo = "operate=getZhangJieLevInfo";//章节分数

        string Operate_GetUserInfo = "operate=getUserInfo";//获取User个人信息

        string Operate_GetRandomUserID = "operate=getRandomUser";//获取随机玩家

        string Operate_SetToken = "operate=setToken";//设置Token
        string Operate_GetFriendScore = "operate=getFriendScore";//获取好友分数
        string Operate_SetUserLevelScore = "operate=setUserLevelScore";//设置个人关卡分数

        string Operate_GetVersionCode = "operate=getVersionCode";//获取版本号
        string Operate_GetSetting = "operate=getSetting";//获取设置信息

        /// <summary>
        /// Each parameter fragment begins with &amp; and expects its value appended directly after
        /// it.
        /// </summary>
        string AddUserID = "&userId=";//用户ID;
        string AddUserName = "&userName=";//用户名字;
        string AddHeadImgName = "&headImgName=";//用户头像
        string AddColleage = "&colleage=";//所在学院
        string AddLevelID = "&levelId=";//关卡ID
        string AddScore = "&score=";//破解密码用时
        string AddTime = "&time=";//时间戳
        string AddSection = "&secId=";//章节ID
        string AddToken = "&token=";//Token

        static WebServerHelper instance = null;


        /// <summary>
        /// 初始化时 向服务器获取最新的学院信息，以及学院个人信息
        /// </summary>
        public void InitCollegeInfo()
        {
            // The bound is inclusive, so maps 0 through MaxMapIndex each get a request. With
            // MaxMapIndex 2 that is three concurrent requests whose replies can arrive in any
            // order.
            for (int i = 0; i <= M_Functions.MaxMapIndex; i++)
            {
                GetLevelHoldInfo((M_FightMaps)i);
            }
            // Issued alongside the chapter requests, without waiting for them.
            GetUserInfo(M_GameData.GetFBID());
        }

        /// <summary>
        /// 检测版本，是否强制更新，获取广告开关
        /// </summary>
        /// <param name="callBack"></param>
        public void CheckVersion(System.Action<string> callBack)
        {
            StartCoroutine(_CheckVersion(callBack));
        }
        /// <summary>
        /// The "data" array holds name/value pairs. DragonVersionCode is stored and passed to the
        /// callback, DragonAdStart is parsed into AdsLevel, and other names are ignored. The
        /// callback runs only if the version entry is present.
        /// </summary>
        IEnumerator _CheckVersion(System.Action<string> callBack)
        {
            string URL = URL_HEAD + Operate_GetSetting;

            WWW result = new WWW(URL);
            yield return result;
            JsonData jd = result.text != string.Empty ? JsonMapper.ToObject(result.text) : null;

            if (jd != null && jd["res"].ToString() == M_Functions.Success)
            {
                JsonData jsonItems = jd["data"];
                int Count = jsonItems.Count;
                for (int i = 0; i < Count; i++)
                {                        
                    switch (jsonItems[i]["name"].ToString())
                    {
                        case "DragonVersionCode":
                            VersionInServer = jd["data"][i]["value"].ToString();
                                if (callBack != null)
                                {
                                    callBack(VersionInServer);
                                }
                            break;
                        case "DragonAdStart":
                            AdsLevel = int.Parse(jd["data"][i]["value"].ToString());
                            break;
                    }
                }
            }
            // Applied after parsing, so test mode forces AdsLevel to 1 whether or not the request
            // succeeded.
            if (M_Functions.IsTestMod)
            {
                AdsLevel = 1;
            }
        }
        public bool isFirstGame = true;
        public string VersionInServer = string.Empty;
        /// <summary>
        /// Stays 1 until a DragonAdStart entry arrives.
        /// </summary>
        public int AdsLevel = 1;
        void CallBackTest(string s)
        {
            Debug.Log("call back>>>>>>>>>" + s);
        }

        public static System.Action<string> MyCallBack;

        public static System.Action<string> LoginCallBack;

        bool isTestMod = false;
        #region 静态类，外部调用
        /// <summary>
        /// The host object is hidden, not saved and kept across scene loads, so every caller shares
        /// one instance.
        /// </summary>
        public static WebServerHelper GetInstance()
        {
            if (instance == null)
            {
                GameObject m_gameObject = new GameObject("WebServer");
                m_gameObject.hideFlags = HideFlags.HideAndDontSave;
                DontDestroyOnLoad(m_gameObject);
                instance = m_gameObject.AddComponent<WebServerHelper>();
            }
            return instance;
        }

        public void Login(string userID, string userName, string headImgName, string college)
        {
            StartCoroutine(_Login(userID, userName, headImgName, college, null));
        }
        public void Login( string userID, string userName, string headImgName, string college,System.Action<string> m_callBack)
        {
            StartCoroutine(_Login(userID, userName, headImgName, college, m_callBack));
        }
        #endregion
        #region 注册信息
        /// <summary>
        /// The callback receives the reply's "res" value, or an empty string for an empty reply. In
        /// test mode it receives the raw text prefixed with "Login:".
        /// </summary>
        private IEnumerator _Login( string userID, string userName, string headImgName, string college, System.Action<string> m_callBack)
        {
            Debug.Log("<<<<<<< 注册信息 >>>>>> ID：" + userID + "/Name:" + userName + "/College:" + college);
         
            // The user name passes through M_Functions.Chinese2Number before it is appended; the
            // other values are appended as given.
            string URL = URL_HEAD + Operate_Register + AddUserID + userID + AddUserName +
               M_Functions.Chinese2Number(userName) + AddHeadImgName + headImgName + AddColleage + college;

            WWW result = new WWW(URL);
            yield return result;
            Debug.Log(result.text);

            if (m_callBack != null)
            {
                JsonData jd = result.text != string.Empty ? JsonMapper.ToObject(result.text) : null;
                if (isTestMod)
                {
                    m_callBack("Login:"+result.text);
                }
                else
                {
                    m_callBack(jd != null ? jd["res"].ToString() : string.Empty);
                }
            }
        }
        #endregion
        #region 获取用户信息
        public void GetUserInfo(string UserID)
        {
            StartCoroutine(_GetUserInfo(UserID));
        }
        private IEnumerator _GetUserInfo(string UserID)
        {
            string URL = URL_HEAD + Operate_GetUserInfo + AddUserID + UserID;
            WWW result = new WWW(URL);
            yield return result;
        }
        #endregion
        #region 从服务器获取学院信息
        public void GetCollegeInfo()
        {
            StartCoroutine(_GetCollegeInfo(null));
        }
        public void GetCollegeInfo(System.Action<string> m_callBack)
        {
            StartCoroutine(_GetCollegeInfo(m_callBack));
        }
        /// <summary>
        /// Nothing happens on an empty reply, not even the callback. Otherwise the three known
        /// codes are mapped to college values and the callback gets "GetCollegeInfo" joined
        /// directly to the raw reply.
        /// </summary>
        private IEnumerator _GetCollegeInfo(System.Action<string> m_callBack)
        {
            string URL = URL_HEAD + Operate_GetColleageInfo;
            WWW result = new WWW(URL);
            yield return result;
            JsonData jd = result.text != string.Empty ? JsonMapper.ToObject(result.text) : null;

            if (result.text != string.Empty)
            {
                switch (jd["leakColleage"].ToString())
                {
                    case "100001":
                        m_LeakCollege = M_CollegeName.Duggly;
                        break;
                    case "100003":
                        m_LeakCollege = M_CollegeName.Kilysicy;
                        break;
                    case "100005":
                        m_LeakCollege = M_CollegeName.Hepathet;
                        break;
                }

                if (m_callBack != null)
                {
                    m_callBack("GetCollegeInfo" + result.text);
                }
            }
        }
        public M_CollegeName getLeakCollege()
        {
            return m_LeakCollege;
        }
        #endregion
        #region 从服务器获取关卡信息
        public void GetLevelInfo(int LevelID, System.Action<string> m_callBack)
        {
        StartCoroutine(_GetLevelInfo(LevelID, m_callBack));
        }
        /// <summary>
        /// The callback fires before any parsing, with "GetLevelInfo:" and the raw text, whether or
        /// not the reply reports success. The winner record is stored only on success.
        /// </summary>
        private IEnumerator _GetLevelInfo(int LevelID, System.Action<string> m_callBack)
        {
        //从服务器获取相应关卡的信息
                string URL = URL_HEAD + Operate_GetLevInfo + AddLevelID + LevelID;

                WWW result = new WWW(URL);
                yield return result;

                JsonData jd = result.text != string.Empty ? JsonMapper.ToObject(result.text) : null;
                if (m_callBack != null)
                {
                    m_callBack("GetLevelInfo:" + result.text);
                }

                if (result.text != string.Empty && jd != null)
                {
                    if (jd["res"].ToString() == M_Functions.Success)
                    {
                        int levID = 0;
                        try
                        {
                            // Falls back to level 0 when levId cannot be parsed.
                            levID = int.Parse(jd["levId"] + string.Empty);
                        }
                        catch { }

                        string winUserChineseName;

                        string winUserName = jd["winUserName"] + string.Empty;
                        try
                        {
                            // Shows the name converted by Number2Chinese, or the raw value if the
                            // conversion throws.
                            winUserChineseName = (M_Functions.Number2Chinese(jd["winUserName"] + string.Empty));
                        }
                        catch { winUserChineseName = winUserName; }

                        string winCreditStr = jd["winScore"] + string.Empty;
                        int winCreditInt = 0;
                        // An empty score or the literal "None" leaves the score at 0.
                        if (winCreditStr != string.Empty && winCreditStr != "None")
                        {
                            winCreditInt = (int.Parse(winCreditStr));
                        }

                        string College = jd["colleage"] + string.Empty;
                        string Time = jd["time"] + string.Empty;
                        string userID = jd["winUserId"] + string.Empty;
                        updateLevelInfo(levID, userID, winUserChineseName, winCreditInt, College, Time);
                    }
                }
        }
        /// <summary>
        /// Builds the winner record and stores it per level in M_GameData.
        /// </summary>
        private void updateLevelInfo(int levelID,string userID,string Name, int Score, string College,string Time)
        {
            M_Functions.WinnerInfo m_winnerInfo = new M_Functions.WinnerInfo();

            m_winnerInfo.Name = Name;
            m_winnerInfo.score = Score;

            int CollegeNameInt=0;
            if (College != string.Empty)
            {
                // The college code is shifted down by 100000 and cast to M_CollegeName; "100005"
                // becomes 5. An empty code gives 0.
                CollegeNameInt = int.Parse(College) - 100000; //（与学院名称对应）
            }

            m_winnerInfo.College = (M_CollegeName)CollegeNameInt;
            m_winnerInfo.Time = Time;
            m_winnerInfo.WinnerFBID = userID;

            M_GameData.setWinnerInfo(levelID, m_winnerInfo);
        }
        #endregion
        #region 上传战斗结果

        public void UploadChallengeInfo(string UserID, int LevelID, int Score, string timeStamp, System.Action<string> m_callBack)
        {
        Debug.Log("<<<<<<<  上传挑战结果！");
            StartCoroutine(_UploadChallengeInfo(UserID, LevelID, Score, timeStamp, m_callBack));
        }

        /// <summary>
        /// After the upload a level refresh is started with the same callback, so a normal caller
        /// hears back only through GetLevelInfo's "GetLevelInfo:" message. In test mode this method
        /// also calls it, so the callback runs twice.
        /// </summary>
        private IEnumerator _UploadChallengeInfo(string UserID, int LevelID, int Score, string timeStamp, System.Action<string> m_callBack)
        {
            string URL = URL_HEAD + Operate_ChallengeInfo + AddUserID + UserID + AddLevelID + LevelID + AddScore + Score + AddTime + timeStamp;

            WWW result = new WWW(URL);
            yield return result;
            Debug.Log("<<<<<<< 本次挑战结果：" + result.text);

            GetLevelInfo(LevelID, m_callBack);
            Debug.Log("<<<<<<<  挑战结束：重新获取获胜者信息，并把回调函数传导过去");

            if (m_callBack != null)
            {
                JsonData jd = result.text != string.Empty ? JsonMapper.ToObject(result.text) : null;
                if (isTestMod)
                {
                    m_callBack("UploadChallengeInfo:" + result.text);
                }
                else
                {
                    Debug.Log("这里本应回调，但已将回调传给获取新关卡信息函数，此处不做回传");
                }
            }
        }
        #endregion
        #region 用户加入学院
        public void JoinCollege(string UserID, string College, System.Action<string> m_callBack)
        {
        StartCoroutine(_JoinCollege(UserID, College, m_callBack));
        }

        /// <summary>
        /// On success the college is stored locally using the same shift as updateLevelInfo;
        /// "100003" becomes 3.
        /// </summary>
        private IEnumerator _JoinCollege(string UserID, string College, System.Action<string> m_callBack)
        {
            string URL = URL_HEAD + Operate_JoinColleage + AddUserID + UserID + AddColleage + College;

            WWW result = new WWW(URL);
            yield return result;

            JsonData jd = result.text != string.Empty ? JsonMapper.ToObject(result.text) : null;
        if (jd != null && jd["res"].ToString() == M_Functions.Success)
            {
                int CollegeInt =int.Parse(College)- 100000;
                Debug.Log("<<<<<<<<<  玩家加入了学院：" + (M_CollegeName)CollegeInt);
                M_GameData.SetUserCollege((M_CollegeName)CollegeInt);
            }

            // The callback gets "res", or an empty string when there was no reply; in test mode it
            // gets the raw text prefixed with "Join college:".
            if (m_callBack != null)
            {
            if (isTestMod)
                {
                    m_callBack("Join college:"+result.text);
                }
                else
                {
                    m_callBack(jd != null ? jd["res"].ToString() : string.Empty);
                }
            }
        }
        #endregion
        #region 获取章节分数
        public void GetLevelHoldInfo(M_FightMaps m_map)
        {
            StartCoroutine(_GetLevelHoldInfo((int)m_map));
        }

        /// <summary>
        /// The server numbers chapters from 1, so map index n is sent as secId n + 1; map 0
        /// requests secId 1.
        /// </summary>
        private IEnumerator _GetLevelHoldInfo(int n)
        {
            string URL = URL_HEAD + Operate_LevelHoldInfo + AddSection + (n + 1);
            WWW result = new WWW(URL);
            yield return result;
            if (result.text != string.Empty)
            {
                JsonData jd = JsonMapper.ToObject(result.text);
                if (jd["res"].ToString() == M_Functions.Success)
                {
                    // The three college totals are stored under map index n, then the display is
                    // refreshed once after all three are set.
                    M_GameData.UpdateCollegeScore("100001", n, int.Parse(jd["colleageInfo"]["100001"].ToString()));
                    M_GameData.UpdateCollegeScore("100003", n, int.Parse(jd["colleageInfo"]["100003"].ToString()));
                    M_GameData.UpdateCollegeScore("100005", n, int.Parse(jd["colleageInfo"]["100005"].ToString()));
                    M_GameData.ReFreshCollegeScore();
                }
            }
        }
        #endregion
        #region 获取真实玩家头像
        public void GetRandomImage(System.Action<Sprite> FBPicCallBack)
        {
            StartCoroutine(_GetRandomImage(FBPicCallBack));
        }

        private IEnumerator _GetRandomImage(System.Action<Sprite> FBPicCallBack)
        {
            string URL = URL_HEAD + Operate_GetRandomUserID;
            WWW result = new WWW(URL);
            yield return result;
            if (result.text != string.Empty)
            {
                JsonData jd = JsonMapper.ToObject(result.text);
                if (jd["res"].ToString() == M_Functions.Success)
                {
                }
            }
        }
        #endregion
        #region 获取好友分数
        public void GetFriendsScores(string token)
        {
            StartCoroutine(_GetFriendsScores(token));
        }

        /// <summary>
        /// Two sequential requests: the token is posted as a form field, then the score request is
        /// sent without checking the first reply.
        /// </summary>
        private IEnumerator _GetFriendsScores(string token)
        {
            //先提交Token
            string URL_Token = URL_HEAD + Operate_SetToken + AddUserID + M_GameData.GetFBID();
            WWWForm m_Form_Token = new WWWForm();
            m_Form_Token.AddField("token", token);
            WWW m_Result_Token = new WWW(URL_Token, m_Form_Token);
            yield return m_Result_Token;

            //再获取分数
            string URl_GetScore = URL_HEAD + Operate_GetFriendScore + AddUserID + M_GameData.GetFBID();
            WWW m_Result_Scores = new WWW(URl_GetScore);
            yield return m_Result_Scores;

            if (m_Result_Scores.text != string.Empty)
            {
                JsonData jd = JsonMapper.ToObject(m_Result_Scores.text);
                if (jd["res"].ToString() == M_Functions.Success)
                {
                    // New IDs are added both to the game data and to this local list, so an ID
                    // repeated within one reply adds the friend only once while each of its scores
                    // is still stored.
                    List<string> m_IDList = M_GameData.GetFriendIDList();

                    int n = jd["data"].Count;
                    int levelId=1;
                    int LevelScore=0;
                    string userId=string.Empty;
                    for (int i = 0; i < n; i++)
                    {
                        userId = jd["data"][i]["user_id"].ToString();
                        // Entries with an empty user_id are skipped.
                        if (userId == string.Empty) 
                            continue;

                        if (!m_IDList.Contains(userId))
                        {
                            M_GameData.AddFriend(userId, jd["data"][i]["user__userName"].ToString());
                            m_IDList.Add(userId);
                        }

                        // The explicit casts require level_id and score to be JSON integers.
                        levelId = (int)jd["data"][i]["level_id"];
                        LevelScore = (int)jd["data"][i]["score"];
                        M_GameData.SetFriendScore(userId, levelId, LevelScore);
                        // Yields a frame at i = 0, 10, 20 and so on; 25 entries cost three extra
                        // frames.
                        if (i % 10 == 0) yield return 0;//每处理10条等待一帧
                    }
                }
            }
        }
        #endregion
        #region 设置玩家当前关卡最高分
        public void SetLevelScore(int Level, int Score)
        {
            // The URL uses the current FBID at call time, not when the request completes.
            string URL = URL_HEAD + Operate_SetUserLevelScore + AddUserID + M_GameData.GetFBID() + AddLevelID + Level + AddScore + Score;
            StartCoroutine(_SetLevelScore(URL));
        }

        private IEnumerator _SetLevelScore(string URL)
        {
            WWW m_Result_SetScores = new WWW(URL);
            yield return m_Result_SetScores;
            JsonData jd = m_Result_SetScores.text != string.Empty ? JsonMapper.ToObject(m_Result_SetScores.text) : null;

            //---------------------服务器返回是否设置成功 -无回调
        }
        #endregion
    }
}
