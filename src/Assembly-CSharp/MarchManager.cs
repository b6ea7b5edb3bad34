/*
 * Detects and resolves matches on the 9x9 item grid owned by M_GamePlay. checkMatch reads the grid
 * and swap state from M_GamePlay and scans rows and columns for same-colour runs. It sorts the
 * runs into five, four, three and cross shapes, picks the cell where each earned special item
 * appears, splits the matched cells into connected groups with an explosion order, and writes the
 * lists back to M_GamePlay. checkExchangeExplosion and checkMultyExplosion turn a swap of two
 * special items, or one triggered special item, into explosion lists shared with M_GamePlay by
 * reference. FindSquareMarchTarget, FindColorTarget and the pool finders choose target cells,
 * while IfHasMarch and findNextMove look for a move that would make a match. levelManager is only
 * set in Start, so the methods that use it need Start to have run.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;

/// <summary>
/// Singleton component: Awake publishes the instance and Start takes references to M_GamePlay and
/// LevelManager. Grid cells are (x, y) index pairs in 0..8 stored as Vector2 values. They are
/// compared through ArrayList.Contains, which matches boxed Vector2 values by exact component
/// equality.
/// </summary>
public class MarchManager : MonoBehaviour
{

    /// <summary>
    /// Set in Awake to the MarchManager that woke last; other code reaches this component through
    /// it.
    /// </summary>
    public static MarchManager Instance = null;

    public GameObject m_MultyItem;

    private M_GamePlay m_gamePlay;
    private LevelManager levelManager;

    /// <summary>
    /// The 9x9 grid of item objects, indexed [x, y], where a null entry is an empty cell. This
    /// first array is replaced by M_GamePlay's own array in Start, in checkMatch and in
    /// checkMultyExplosion. Writes through this field, such as emptying a cell after a swap,
    /// therefore land in M_GamePlay's grid.
    /// </summary>
    private GameObject[,] ItemPool = new GameObject[9, 9];

    /// <summary>
    /// Every grid cell taking part in the current matches, without duplicates. It is filled through
    /// tryGatherMarch and read by the flood fills that group cells and by the target finders that
    /// avoid taken cells.
    /// </summary>
    private System.Collections.ArrayList m_wholeMarch = new System.Collections.ArrayList();//全部
    private System.Collections.ArrayList m_RepeatMarchPoint = new System.Collections.ArrayList();//重叠点

    /// <summary>
    /// Cells already claimed by a five, cross, four or square shape during one checkMatch pass. A
    /// later shape that touches any of them gets no spawn point of its own.
    /// </summary>
    private System.Collections.ArrayList m_UsedPoint = new System.Collections.ArrayList();//已经生成的

    private System.Collections.ArrayList m_FiveMarch = new System.Collections.ArrayList();//五格
    private System.Collections.ArrayList m_ItemPoint_FiveMarch = new System.Collections.ArrayList();//五格生成坐标

    private System.Collections.ArrayList m_CrossMarch = new System.Collections.ArrayList();//十字
    private System.Collections.ArrayList m_ItemPoint_CrossMarch = new System.Collections.ArrayList();//十字生成坐标

    private System.Collections.ArrayList m_FourMarch = new System.Collections.ArrayList();//四格
    private System.Collections.ArrayList m_ItemPoint_FourMarchRow = new System.Collections.ArrayList();
    private System.Collections.ArrayList m_ItemPoint_FourMarchColumn = new System.Collections.ArrayList();

    private System.Collections.ArrayList m_SquareMarch = new System.Collections.ArrayList();//方格
    private System.Collections.ArrayList m_ItemPoint_SquareMarch = new System.Collections.ArrayList();//方格生成坐标

    private System.Collections.ArrayList m_ThreeMarch = new System.Collections.ArrayList();//三格
    /// <summary>
    /// Spawn cells of all shapes merged without duplicates. makeOrderPairsInGroup counts how many
    /// of them fall inside each connected group.
    /// </summary>
    private System.Collections.ArrayList m_ItemPoint_All = new System.Collections.ArrayList();//全部组合生成坐标

    private System.Collections.ArrayList m_ItemPoint_Dragon = new System.Collections.ArrayList();//制造龙坐标记录
    /// <summary>
    /// Cells already handed out by FindSquareMarchTarget. A cell stays excluded from later picks
    /// while it is in this list, and this class only ever adds to it.
    /// </summary>
    [HideInInspector]
    public System.Collections.ArrayList UseredTarget = new System.Collections.ArrayList();//防止重复爆同一个坐标

    /// <summary>
    /// Explosion entries of the form [origin cell, int mode code, cells...]. The list object is
    /// taken from M_GamePlay and handed back, so additions here are seen there.
    /// </summary>
    private System.Collections.ArrayList m_MultyExplosionList = new System.Collections.ArrayList();//爆炸列表
    /// <summary>
    /// Cells already scheduled by a special-item explosion, used so two explosions never list the
    /// same cell. It is shared with M_GamePlay in the same way as the list above.
    /// </summary>
    private System.Collections.ArrayList m_MultyExplosionMarch = new System.Collections.ArrayList();//爆炸记录点

    /// <summary>
    /// Connected groups of same-coloured matched cells built by TryCombineGroup, one ArrayList of
    /// Vector2 per group.
    /// </summary>
    private System.Collections.ArrayList m_AllExplosionPairList = new System.Collections.ArrayList();//全部会消除列表
    /// <summary>
    /// Every cell already placed in some group. CombineGroup checks it so that each cell joins at
    /// most one group per checkMatch pass.
    /// </summary>
    private System.Collections.ArrayList m_AllExplosionPointInPairs = new System.Collections.ArrayList();//全部会消除临时记录
    /// <summary>
    /// Nested four levels deep: each entry is a list of waves, each wave is a list of cell lists,
    /// and each cell list holds Vector2 cells. The harvest, tool and colour-bomb branches append
    /// entries of the same shape.
    /// </summary>
    private System.Collections.ArrayList m_AllOrderExplosionPairs = new System.Collections.ArrayList();//全部爆炸顺序列表

    //中间相关
    private System.Collections.ArrayList m_OrigMultyExplosionPoint = new System.Collections.ArrayList();//爆炸顺序原点列表
    /// <summary>
    /// Match shapes that produced a spawn point: five runs, crosses, fours and squares.
    /// makeOrderPairsInGroup may append cells to these same list objects while it builds the order.
    /// </summary>
    private System.Collections.ArrayList m_OrigMultyExplosionPairs = new System.Collections.ArrayList();

    /// <summary>
    /// Swap cells copied from M_GamePlay in centred form. Adding 4 on each axis gives the 0..8 grid
    /// index.
    /// </summary>
    private Vector2 currentPositionByIndex = Vector2.zero;
    private Vector2 targetPositionByIndex = Vector2.zero;
    /// <summary>
    /// The swapped cells, taken by reference from M_GamePlay. A match cell found in this list is
    /// preferred as the spawn point, and checkMatch clears it when called with callback.
    /// </summary>
    private System.Collections.ArrayList m_SortExchange = new System.Collections.ArrayList();


    /// <summary>
    /// Cells of Normal items on movable floor. refreshNormalItemList rebuilds it, and
    /// FindANormalItem consumes it one cell at a time.
    /// </summary>
    private List<Vector2> m_NormalItemList = new List<Vector2>();
    /// <summary>
    /// Normal items in one of the level's three collection colours on a floor other than Lock1.
    /// RefreshBlessTargetList rebuilds it, and FindABlessTargetPos consumes it.
    /// </summary>
    private List<Vector2> m_BlessTargetList = new List<Vector2>();

    private bool isExchangeMarch;

    //some use var
    private M_ItemType m_typeCur;
    private M_ItemType m_typeTar;
    private bool isReadyToAttackBoss = true;

    /// <summary>
    /// Publishing the singleton in Awake makes Instance usable from any other component's Start.
    /// </summary>
    void Awake()
    {
        Instance = this;


    }
    /// <summary>
    /// Start runs after every Awake in the scene, so the other managers are read here rather than
    /// in Awake.
    /// </summary>
    void Start()
    {
        m_gamePlay = M_GamePlay.Instance;
        levelManager = LevelManager.Instance;
        ItemPool = m_gamePlay.ItemPool;
    }

    //设置检测
    public bool checkMatch()
    {
        // Default entry point: runs the full check and pushes the results back into M_GamePlay.
        return checkMatch(true);
    }
    #region 检测算法
    /// <summary>
    /// 设置检测
    /// </summary>
    /// <param name="isCallBack">Is call back.</param>
    public bool checkMatch(bool isCallBack)
    {
        // All inputs are re-read from M_GamePlay on every call, because the grid, the swap types
        // and the positions there change between moves.
        m_gamePlay = M_GamePlay.Instance;
        ItemPool = m_gamePlay.ItemPool;
        m_typeCur = m_gamePlay.m_typeCur;
        m_typeTar = m_gamePlay.m_typeTar;
        currentPositionByIndex = m_gamePlay.currentPositionByIndex;
        targetPositionByIndex = m_gamePlay.targetPositionByIndex;
        m_SortExchange = m_gamePlay.m_SortExchange;
        // Cells chosen by a launched tool; they are used only in the waitToolLaunch branch.
        System.Collections.ArrayList m_toolDestryItemPos = m_gamePlay.m_toolDestryItem;
        // Return value. The tool, colour-bomb and harvest branches set it, and it is set again at
        // the end whenever any matched cell was found.
        bool isTrue = false;

        // Per-call state is reset here. m_UsedPoint and m_ItemPoint_Dragon are cleared further
        // down, and the spawn-point lists are replaced by new lists before they are filled.
        m_wholeMarch.Clear();
        m_AllExplosionPairList.Clear();
        m_AllExplosionPointInPairs.Clear();
        m_AllOrderExplosionPairs.Clear();
        m_OrigMultyExplosionPairs.Clear();

        m_ItemPoint_All.Clear();
        m_FiveMarch.Clear();
        m_CrossMarch.Clear();
        m_FourMarch.Clear();
        m_SquareMarch.Clear();
        m_ThreeMarch.Clear();



        // Run cells found by the row scan and by the column scan. A cell that appears in both
        // lists marks a possible cross.
        System.Collections.ArrayList m_ThreeMarchRow = new System.Collections.ArrayList(16);
        System.Collections.ArrayList m_ThreeMarchColumn = new System.Collections.ArrayList(16);


        System.Collections.ArrayList m_ThreeMarchRow_Storage = new System.Collections.ArrayList(16);

        // During harvest this holds one entry: the list of one-cell groups for every special item.
        System.Collections.ArrayList m_ItemPoint_Storehouse = new System.Collections.ArrayList(16);
        System.Collections.ArrayList m_SpecialToolList = new System.Collections.ArrayList(16);
        System.Collections.ArrayList m_BossMarchList = new System.Collections.ArrayList(16);

        // Swap of two specials: both types are above Normal and at most FiveMarch, or one side is
        // FiveMarch and the other is not Dragon. Only the two swapped cells enter the match list,
        // and the run scan is skipped. The branch is never taken during harvest.
        if (!m_gamePlay.isHarvest && m_typeCur <= M_ItemType.FiveMarch && m_typeTar <= M_ItemType.FiveMarch
            && (m_typeCur > M_ItemType.Normal && m_typeTar > M_ItemType.Normal
                || m_typeCur == M_ItemType.FiveMarch && m_typeTar != M_ItemType.Dragon
                || m_typeTar == M_ItemType.FiveMarch && m_typeCur != M_ItemType.Dragon))
        {
            //交换炸弹 +交换点
            m_gamePlay.isExchangeMarch = true;
            // Swap positions are centred, so adding 4 converts them to grid indices; for example
            // (-4, 0) becomes (0, 4).
            m_wholeMarch.Add(currentPositionByIndex + Vector2.one * 4);
            m_wholeMarch.Add(targetPositionByIndex + Vector2.one * 4);
        }
        else if (m_gamePlay.m_gameState == M_GameState.waitToColorBomb)
        {
            //爆炸瓶点加入
            Debug.Log("爆炸！");
            // Every item whose type is below FiveMarch becomes its own one-cell group inside a
            // single wave.
            System.Collections.ArrayList pair = new System.Collections.ArrayList();

            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 9; j++)
                {
                    if (ItemPool[i, j] != null)
                    {
                        int itemType = (int)ItemPool[i, j].GetComponent<ItemManager>().ItemType;
                        if (itemType < (int)M_ItemType.FiveMarch)
                        {
                            Vector2 curIndex = new Vector2(i, j);

                            m_wholeMarch.Add(curIndex);
                            System.Collections.ArrayList temArray = new System.Collections.ArrayList();
                            temArray.Add(curIndex);
                            pair.Add(temArray);
                            isTrue = true;
                        }
                    }
                }
            }
            // The pair is added even when no cell qualified, so in this state the final order list
            // always receives this entry.
            m_BossMarchList.Add(pair);
        }
        else if (m_gamePlay.m_gameState == M_GameState.waitToolLaunch)
        {
            // Each tool cell becomes a one-cell group; an empty tool list adds nothing.
            System.Collections.ArrayList tempPair = new System.Collections.ArrayList();
            for (int i = 0; i < m_toolDestryItemPos.Count; i++)
            {
                m_wholeMarch.Add(m_toolDestryItemPos[i]);
                System.Collections.ArrayList temArry = new System.Collections.ArrayList();
                temArry.Add(m_toolDestryItemPos[i]);
                tempPair.Add(temArry);
                isTrue = true;
            }
            if (tempPair.Count > 0)
            {
                m_SpecialToolList.Add(tempPair);
            }
        }
        else
        {
            // Harvest: every item with a type above Normal and below FiveMarch is queued as a
            // one-cell group, scanning y from 8 down to 0. HarvestOrigCount ends up as the number
            // of such items. The normal run scan below still runs afterwards.
            if (m_gamePlay.isHarvest)
            {
                m_gamePlay.HarvestOrigCount = 0;
                System.Collections.ArrayList pair = new System.Collections.ArrayList();
                for (int j = 8; j >= 0; j--)
                {
                    for (int i = 0; i < 9; i++)
                    {
                        if (ItemPool[i, j] != null)
                        {
                            int itemType = (int)ItemPool[i, j].GetComponent<ItemManager>().ItemType;
                            if (itemType < (int)M_ItemType.FiveMarch && itemType > (int)M_ItemType.Normal)
                            {
                                m_gamePlay.HarvestOrigCount++;
                                Vector2 curIndex = new Vector2(i, j);
                                m_wholeMarch.Add(curIndex);
                                System.Collections.ArrayList temArray = new System.Collections.ArrayList();
                                temArray.Add(curIndex);
                                pair.Add(temArray);
                                isTrue = true;

                            }
                        }
                    }
                }
                if (pair.Count > 0)
                    m_ItemPoint_Storehouse.Add(pair);
            }

            //全部三格，横排
            int num = 0;
            // Row scan: for each y, x walks from 0 to 8 while num holds the length of the current
            // same-colour run. When the run breaks at x, cells x-1 down to x-num are recorded.
            // Example: colours A A A B on x = 0..3 give num = 3 at x = 3, so (2,y), (1,y) and
            // (0,y) are added.
            for (int j = 0; j < 9; j++)
            {
                for (int i = 0; i < 9; i++)
                {
                    M_ItemColor curColor_Row = M_ItemColor.Color_Null;
                    if (ItemPool[i, j] != null)
                        curColor_Row = ItemPool[i, j].GetComponent<ItemManager>().m_Color;

                    // The first cell of a line only starts a run of length 1, because it has no
                    // left neighbour.
                    if (i == 0)
                    {
                        num = 1;
                        continue;
                    }

                    bool isSameColor = false;
                    if (ItemPool[i, j] != null && ItemPool[i - 1, j] != null)
                    {
                        // The current cell extends the run only if it is not a Stone, its colour
                        // is below Color_SnowMan or is one of the three dragon colours, and its
                        // colour equals that of the cell to its left.
                        if (ItemPool[i, j].GetComponent<ItemManager>().ItemType != M_ItemType.Stone)
                            if (curColor_Row < M_ItemColor.Color_SnowMan || curColor_Row == M_ItemColor.Color_Dragon1 || curColor_Row == M_ItemColor.Color_Dragon2 || curColor_Row == M_ItemColor.Color_Dragon3)
                                if (ItemPool[i, j].GetComponent<ItemManager>().m_Color == ItemPool[i - 1, j].GetComponent<ItemManager>().m_Color)
                                {
                                    num++;
                                    isSameColor = true;
                                }
                    }

                    // The run has ended. A run of 3 or more is recorded and classified, then
                    // counting restarts at this cell.
                    if (!isSameColor)
                    {
                        if (num >= 3)
                        {
                            for (int n = 1; n <= num; n++)
                            {
                                m_ThreeMarchRow.Add(new Vector2(i - n, j));
                            }
                            checkFourOrFiveMarch(num, i, j, true);
                        }
                        num = 1;
                    }


                    // A run still open at x = 8 touches the edge and is closed here. Passing x + 1
                    // = 9 lets checkFourOrFiveMarch use the same x - n offsets, so a run on x =
                    // 6..8 yields 8, 7 and 6.
                    if (i == 8 && num >= 3)
                    {
                        for (int n = 0; n < num; n++)
                        {
                            m_ThreeMarchRow.Add(new Vector2(i - n, j));
                        }
                        checkFourOrFiveMarch(num, i + 1, j, true);
                    }
                }
            }

            //全部三格，竖排
            for (int i = 0; i < 9; i++)
            {
                // Column scan: the same logic as the row scan with the axes swapped, walking y
                // from 0 to 8 for each x. num is restarted at y = 0, so nothing carries over from
                // the row scan.
                for (int j = 0; j < 9; j++)
                {
                    M_ItemColor curColor_Line = M_ItemColor.Color_Null;
                    if (ItemPool[i, j] != null)
                        curColor_Line = ItemPool[i, j].GetComponent<ItemManager>().m_Color;
                    //竖排
                    if (j == 0)
                    {
                        num = 1;
                        continue;
                    }

                    bool isSameColor = false;
                    if (ItemPool[i, j] != null && ItemPool[i, j - 1] != null)
                    {
                        if (ItemPool[i, j].GetComponent<ItemManager>().ItemType != M_ItemType.Stone)
                            if (curColor_Line < M_ItemColor.Color_SnowMan || curColor_Line == M_ItemColor.Color_Dragon1 || curColor_Line == M_ItemColor.Color_Dragon2 || curColor_Line == M_ItemColor.Color_Dragon3)
                                if (ItemPool[i, j].GetComponent<ItemManager>().m_Color == ItemPool[i, j - 1].GetComponent<ItemManager>().m_Color)
                                {
                                    num++;
                                    isSameColor = true;
                                }
                    }

                    if (!isSameColor)
                    {
                        if (num >= 3)
                        {
                            for (int n = 1; n <= num; n++)
                            {
                                m_ThreeMarchColumn.Add(new Vector2(i, j - n));
                            }
                            checkFourOrFiveMarch(num, i, j, false);
                        }
                        num = 1;
                    }


                    // A run still open at y = 8 is closed at the top edge, and y + 1 is passed so
                    // the offsets cover the same cells.
                    if (j == 8 && num >= 3)
                    {
                        for (int n = 0; n < num; n++)
                        {
                            m_ThreeMarchColumn.Add(new Vector2(i, j - n));
                        }
                        checkFourOrFiveMarch(num, i, j + 1, false);
                    }
                }
            }
        }

        //合并并查出重复坐标
        m_RepeatMarchPoint = new System.Collections.ArrayList(32);
        // Merges the row and column run cells into the whole march. A cell present in both scans
        // lands once in m_wholeMarch and once in m_RepeatMarchPoint.
        tryGatherMarch(m_wholeMarch, m_ThreeMarchRow, m_RepeatMarchPoint);
        tryGatherMarch(m_wholeMarch, m_ThreeMarchColumn, m_RepeatMarchPoint);
        tryGatherMarch(m_wholeMarch, m_ThreeMarchRow_Storage, m_RepeatMarchPoint);

        //五格中，记录下生成坐标，并且纯五格筛选
        m_UsedPoint.Clear();
        m_ItemPoint_FiveMarch = new System.Collections.ArrayList(32);
        // Five runs are split into stretches of cells not yet claimed by an earlier shape. m_count
        // counts the current unclaimed stretch; at a claimed cell the stretch before it is
        // evaluated, and the last stretch is evaluated after the loop. A stretch of 5 or more gets
        // a spawn point, and a stretch of 4 or 3 is moved to the four or three lists.
        for (int i = 0; i < m_FiveMarch.Count; i++)
        {
            int m_count = 0;
            System.Collections.ArrayList tempArray = (System.Collections.ArrayList)m_FiveMarch[i];
            for (int j = 0; j < tempArray.Count; j++)
            {
                Vector2 tPos = (Vector2)tempArray[j];
                if (m_UsedPoint.Contains(tPos))
                {
                    // Evaluates cells j-m_count to j-1, the stretch that ended just before the
                    // claimed cell.
                    checkItemPointOfFiveMarch(m_count, j, m_ItemPoint_FiveMarch, tempArray);
                    m_count = 0;
                }
                else
                {
                    m_count += 1;
                }
            }
            // Closes the final stretch by passing the run length as the end index.
            checkItemPointOfFiveMarch(m_count, tempArray.Count, m_ItemPoint_FiveMarch, tempArray);
        }

        // Groups are seeded in shape order: fives, then crosses, fours, squares and threes. Groups
        // that contain a five run therefore come first in m_AllExplosionPairList.
        TryCombineGroup(m_FiveMarch);

        //计算填充坐标十字
        m_ItemPoint_CrossMarch = new System.Collections.ArrayList(32);
        // A cell found by both the row and the column scan, and not claimed by a five run, is the
        // centre of a possible cross or T shape.
        for (int i = 0; i < m_ThreeMarchRow.Count; i++)
        {

            if (m_ThreeMarchColumn.Contains(m_ThreeMarchRow[i]) && !m_UsedPoint.Contains(m_ThreeMarchRow[i]))
            {
                gatherCrossMarchPair(m_ItemPoint_CrossMarch, (Vector2)m_ThreeMarchRow[i]);
            }
        }
        TryCombineGroup(m_CrossMarch);

        //四格的时候，分开row和column串联
        m_ItemPoint_FourMarchRow = new System.Collections.ArrayList(32);
        m_ItemPoint_FourMarchColumn = new System.Collections.ArrayList(32);
        // Fours: the default spawn is the second cell of the run. If that cell already holds a
        // special item (FiveMarch or above, other than Dragon), the 10000 marker asks for a
        // replacement, and the first plain or Dragon cell met takes it. A swapped cell holding a
        // plain or Dragon item takes the spawn as well, so the last such cell in run order wins.
        for (int i = 0; i < m_FourMarch.Count; i++)
        {
            System.Collections.ArrayList group = (System.Collections.ArrayList)m_FourMarch[i];
            Vector2 tPos1 = (Vector2)group[1];

            if (m_gamePlay.ItemPool[(int)tPos1.x, (int)tPos1.y].GetComponent<ItemManager>().ItemType >= M_ItemType.FiveMarch
                && m_gamePlay.ItemPool[(int)tPos1.x, (int)tPos1.y].GetComponent<ItemManager>().ItemType != M_ItemType.Dragon)
            {
                tPos1 = Vector2.one * 10000;
            }

            bool isUseful = false;
            for (int j = 0; j < group.Count; j++)
            {
                if (m_SortExchange.Contains(group[j]) || tPos1 == Vector2.one * 10000)
                {
                    if (m_gamePlay.ItemPool[(int)((Vector2)group[j]).x, (int)((Vector2)group[j]).y].GetComponent<ItemManager>().ItemType < M_ItemType.FiveMarch ||
                        m_gamePlay.ItemPool[(int)((Vector2)group[j]).x, (int)((Vector2)group[j]).y].GetComponent<ItemManager>().ItemType == M_ItemType.Dragon)
                        tPos1 = (Vector2)group[j];
                }
                // Any cell already claimed by a five or cross shape stops the whole run from
                // producing a spawn point.
                if (m_UsedPoint.Contains(group[j]))
                {
                    isUseful = true;
                }
            }

            if (!isUseful)
            {
                // Equal x on the first two cells means the run is vertical, so its spawn goes to
                // the column list; otherwise the run is horizontal.
                if (((Vector2)group[0]).x == ((Vector2)group[1]).x)//column
                {
                    m_ItemPoint_FourMarchColumn.Add(tPos1);
                }
                else
                {
                    m_ItemPoint_FourMarchRow.Add(tPos1);
                }
                // All four cells are claimed, so squares that overlap them are skipped later.
                for (int j = 0; j < 4; j++)
                {
                    m_UsedPoint.Add((Vector2)group[j]);
                }
                m_OrigMultyExplosionPairs.Add(group);
            }

        }
        TryCombineGroup(m_FourMarch);

        //计算方块坐标
        m_ItemPoint_SquareMarch = new System.Collections.ArrayList(32);
        // Squares follow the same spawn rules as fours, but they start from the first cell and
        // stop at the first claimed cell.
        for (int i = 0; i < m_SquareMarch.Count; i++)
        {
            System.Collections.ArrayList group = (System.Collections.ArrayList)m_SquareMarch[i];

            Vector2 temPoint = (Vector2)group[0];

            if (m_gamePlay.ItemPool[(int)temPoint.x, (int)temPoint.y].GetComponent<ItemManager>().ItemType >= M_ItemType.FiveMarch
                && m_gamePlay.ItemPool[(int)temPoint.x, (int)temPoint.y].GetComponent<ItemManager>().ItemType != M_ItemType.Dragon)
            {
                temPoint = Vector2.one * 10000;
            }

            bool isHas = false;
            for (int j = 0; j < group.Count; j++)
            {
                // A claimed cell ends the search at once, and the square then adds nothing.
                if (m_UsedPoint.Contains(group[j]))
                {
                    isHas = true;
                    break;
                }
                if (m_SortExchange.Contains(group[j]) || temPoint == Vector2.one * 10000)
                {
                    if (m_gamePlay.ItemPool[(int)((Vector2)group[j]).x, (int)((Vector2)group[j]).y].GetComponent<ItemManager>().ItemType < M_ItemType.FiveMarch
                        || m_gamePlay.ItemPool[(int)((Vector2)group[j]).x, (int)((Vector2)group[j]).y].GetComponent<ItemManager>().ItemType == M_ItemType.Dragon)
                    {
                        temPoint = (Vector2)group[j];
                    }
                }
            }
            if (!isHas)
            {
                m_ItemPoint_SquareMarch.Add(temPoint);
                for (int j = 0; j < 4; j++)
                {
                    m_UsedPoint.Add((Vector2)group[j]);
                }
                m_OrigMultyExplosionPairs.Add(group);
            }
        }
        TryCombineGroup(m_SquareMarch);

        //计算龙形坐标
        m_ItemPoint_Dragon.Clear();
        // Threes get no spawn point of their own. Only in dragon mode can a group of dragon items
        // record a point in m_ItemPoint_Dragon.
        TryCombineGroup(m_ThreeMarch, levelManager.isMod_Dragon);

        //赛前消除表转换
        tryGatherMarch(m_ItemPoint_All, m_ItemPoint_FiveMarch, null);
        // All spawn points are merged into one list without duplicates.
        tryGatherMarch(m_ItemPoint_All, m_ItemPoint_CrossMarch, null);
        tryGatherMarch(m_ItemPoint_All, m_ItemPoint_FourMarchRow, null);
        tryGatherMarch(m_ItemPoint_All, m_ItemPoint_FourMarchColumn, null);
        tryGatherMarch(m_ItemPoint_All, m_ItemPoint_SquareMarch, null);

        if (levelManager.isMod_Dragon)
            tryGatherMarch(m_ItemPoint_All, m_ItemPoint_Dragon, null);
        //組合消除表整理
        makeOrderPairsInGroup();

        // During harvest the special-item groups are appended after the ordered match groups; this
        // also happens when that list is empty.
        if (m_gamePlay.isHarvest)
            m_AllOrderExplosionPairs.Add(m_ItemPoint_Storehouse);

        if (m_SpecialToolList.Count > 0)
        {
            m_AllOrderExplosionPairs.Add(m_SpecialToolList);
            // MagicCap is the only tool type that sets isToolMarch here.
            if (m_gamePlay.m_tool_Type == M_Tool_Type.MagicCap)
            {
                m_gamePlay.isToolMarch = true;
            }
        }
        if (m_BossMarchList.Count > 0)
            m_AllOrderExplosionPairs.Add(m_BossMarchList);

        // Explosion entries left from the last swap are dropped before a new resolution starts.
        m_MultyExplosionList.Clear();

        // This also covers the special-swap branch, which leaves isTrue false but puts the two
        // swapped cells into m_wholeMarch.
        if (m_wholeMarch.Count > 0)
            isTrue = true;

        // Without callback the pass only answers whether a match exists, and the swap list is
        // kept. Flags such as isExchangeMarch, HarvestOrigCount and isToolMarch on M_GamePlay may
        // already have been written above.
        if (isCallBack)
        {
            // Clears the same list object that M_GamePlay holds, because it was taken by
            // reference.
            m_SortExchange.Clear();

            // push data out!
            m_gamePlay.m_wholeMarch = m_wholeMarch;
            // m_wholeMarch, m_ItemPoint_All and m_AllOrderExplosionPairs are reused objects, so
            // the next checkMatch clears them in place even when called without callback. The
            // spawn-point lists are new objects on every pass.
            m_gamePlay.m_ItemPoint_All = m_ItemPoint_All;
            m_gamePlay.m_AllOrderExplosionPairs = m_AllOrderExplosionPairs;

            m_gamePlay.m_ItemPoint_FiveMarch = m_ItemPoint_FiveMarch;
            m_gamePlay.m_ItemPoint_CrossMarch = m_ItemPoint_CrossMarch;
            m_gamePlay.m_ItemPoint_FourMarchColumn = m_ItemPoint_FourMarchColumn;
            m_gamePlay.m_ItemPoint_FourMarchRow = m_ItemPoint_FourMarchRow;
            m_gamePlay.m_ItemPoint_SquareMarch = m_ItemPoint_SquareMarch;
        }

        // return data!
        return isTrue;
    }

    /// <summary>
    /// Evaluates the stretch of count cells that ends just before index j of a five run. For 5 or
    /// more cells the middle cell is the default spawn at j - count/2 - 1: count 5 with j = 5 gives
    /// index 2, and count 6 with j = 6 also gives 2. Shorter stretches are filed as four or three
    /// runs without a spawn.
    /// </summary>
    private void checkItemPointOfFiveMarch(int count, int j, System.Collections.ArrayList m_ItemPoint_FiveMarch, System.Collections.ArrayList m_FiveMarchPair)
    {
        if (count >= 5)
        {
            // count / 2 is integer division, so RoundToInt receives a whole number.
            int temPoint = j - Mathf.RoundToInt(count / 2) - 1;//中间方块

            // A middle cell that already holds a special item (FiveMarch or above, other than
            // Dragon) cannot take the new item, so 10000 marks that a replacement is needed.
            if (ItemPool[Mathf.RoundToInt(((Vector2)m_FiveMarchPair[temPoint]).x), Mathf.RoundToInt(((Vector2)m_FiveMarchPair[temPoint]).y)]
                .GetComponent<ItemManager>().ItemType >= M_ItemType.FiveMarch
                && ItemPool[Mathf.RoundToInt(((Vector2)m_FiveMarchPair[temPoint]).x), Mathf.RoundToInt(((Vector2)m_FiveMarchPair[temPoint]).y)]
                .GetComponent<ItemManager>().ItemType != M_ItemType.Dragon)
            {
                temPoint = 10000;
            }

            // Walks from j-1 down to j-count and claims every cell. When the marker is set, the
            // first plain or Dragon cell met replaces it. A swapped cell holding a plain or Dragon
            // item met later still takes over the spawn.
            for (int i = 1; i <= count; i++)
            {
                m_UsedPoint.Add(m_FiveMarchPair[j - i]);
                if (temPoint == 10000 || m_SortExchange.Contains(m_FiveMarchPair[j - i]))
                    if (ItemPool[Mathf.RoundToInt(((Vector2)m_FiveMarchPair[j - i]).x), Mathf.RoundToInt(((Vector2)m_FiveMarchPair[j - i]).y)]
                    .GetComponent<ItemManager>().ItemType < M_ItemType.FiveMarch ||
                    ItemPool[Mathf.RoundToInt(((Vector2)m_FiveMarchPair[j - i]).x), Mathf.RoundToInt(((Vector2)m_FiveMarchPair[j - i]).y)]
                    .GetComponent<ItemManager>().ItemType == M_ItemType.Dragon)
                    temPoint = j - i;

            }
            Vector2 ttPoint = (Vector2)m_FiveMarchPair[temPoint];
            m_ItemPoint_FiveMarch.Add(ttPoint);
            // The whole run is recorded as the shape, including cells that lie outside this
            // stretch.
            m_OrigMultyExplosionPairs.Add(m_FiveMarchPair);
        }
        else if (count == 4)
        {
            // A four-cell stretch cut off by claimed cells becomes an ordinary four run, which the
            // four pass handles later in the same call.
            System.Collections.ArrayList tMark = new System.Collections.ArrayList();
            for (int i = 1; i <= count; i++)
            {
                tMark.Add(m_FiveMarchPair[j - i]);
            }
            m_FourMarch.Add(tMark);
        }
        else if (count == 3)
        {
            System.Collections.ArrayList tMark = new System.Collections.ArrayList();
            for (int i = 1; i <= count; i++)
            {
                tMark.Add(m_FiveMarchPair[j - i]);
            }
            m_ThreeMarch.Add(tMark);
        }
    }

    /// <summary>
    /// Grows a cross from m_pos along four arms. Each arm extends while the next cell is in
    /// m_wholeMarch, unclaimed and of m_pos's colour. countRow and countColumn include m_pos
    /// itself, so a T with two cells up and one on each side gives 3 and 3 and qualifies. tMark
    /// holds m_pos first, then the up, down, left and right arm cells in that order.
    /// </summary>
    private void gatherCrossMarchPair(System.Collections.ArrayList m_ItemPoint_CrossMarch, Vector2 m_pos)
    {
        System.Collections.ArrayList tMark = new System.Collections.ArrayList();
        int countRow = 1;
        int countColumn = 1;
        tMark.Add(m_pos);
        M_ItemColor tColor = m_gamePlay.ItemPool[(int)m_pos.x, (int)m_pos.y].GetComponent<ItemManager>().m_Color;

        //up
        int n = 1;
        // Each condition tests m_wholeMarch first, and that list only holds board cells. The walk
        // therefore stops at the edge before ItemPool is indexed out of range.
        while (m_wholeMarch.Contains(m_pos + new Vector2(0, n)) && !m_UsedPoint.Contains(m_pos + new Vector2(0, n))
            && m_gamePlay.ItemPool[(int)m_pos.x, ((int)m_pos.y) + n].GetComponent<ItemManager>().m_Color == tColor)
        {
            tMark.Add(m_pos + new Vector2(0, n));
            n += 1;
            countColumn += 1;
        }
        //down
        n = -1;
        while (m_wholeMarch.Contains(m_pos + new Vector2(0, n)) && !m_UsedPoint.Contains(m_pos + new Vector2(0, n))
            && m_gamePlay.ItemPool[(int)m_pos.x, ((int)m_pos.y) + n].GetComponent<ItemManager>().m_Color == tColor)
        {
            tMark.Add(m_pos + new Vector2(0, n));
            n -= 1;
            countColumn += 1;
        }
        //left
        n = -1;
        while (m_wholeMarch.Contains(m_pos + new Vector2(n, 0)) && !m_UsedPoint.Contains(m_pos + new Vector2(n, 0))
            && m_gamePlay.ItemPool[((int)m_pos.x) + n, (int)m_pos.y].GetComponent<ItemManager>().m_Color == tColor)
        {
            tMark.Add(m_pos + new Vector2(n, 0));
            n -= 1;
            countRow += 1;
        }
        //right
        n = 1;
        while (m_wholeMarch.Contains(m_pos + new Vector2(n, 0)) && !m_UsedPoint.Contains(m_pos + new Vector2(n, 0))
            && m_gamePlay.ItemPool[((int)m_pos.x) + n, (int)m_pos.y].GetComponent<ItemManager>().m_Color == tColor)
        {
            tMark.Add(m_pos + new Vector2(n, 0));
            n += 1;
            countRow += 1;
        }
        // Both directions need at least 3 cells counting the centre; a plain L or a straight line
        // does not qualify.
        if (countRow >= 3 && countColumn >= 3)
        {
            bool isFindM_S = false;

            // The centre takes the spawn when it is plain or a Dragon. Otherwise isFindM_S asks
            // the loop below to use the first arm cell that is.
            if (m_gamePlay.ItemPool[(int)m_pos.x, (int)m_pos.y].GetComponent<ItemManager>().ItemType < M_ItemType.FiveMarch ||
                    m_gamePlay.ItemPool[(int)m_pos.x, (int)m_pos.y].GetComponent<ItemManager>().ItemType == M_ItemType.Dragon)
            {
                m_ItemPoint_CrossMarch.Add(m_pos);
            }
            else
            {
                isFindM_S = true;
            }

            // All cells are claimed even when no plain cell is found for the spawn.
            m_CrossMarch.Add(tMark);
            for (int i = 0; i < tMark.Count; i++)
            {
                m_UsedPoint.Add((Vector2)tMark[i]);

                if (isFindM_S)
                {
                    if (m_gamePlay.ItemPool[(int)((Vector2)tMark[i]).x, (int)((Vector2)tMark[i]).y].GetComponent<ItemManager>().ItemType >= M_ItemType.FiveMarch
                        && m_gamePlay.ItemPool[(int)((Vector2)tMark[i]).x, (int)((Vector2)tMark[i]).y].GetComponent<ItemManager>().ItemType != M_ItemType.Dragon)
                        continue;

                    m_ItemPoint_CrossMarch.Add((Vector2)tMark[i]);
                    isFindM_S = false;
                }
            }
            m_OrigMultyExplosionPairs.Add(tMark);
        }
    }

    /// <summary>
    /// Builds the run of num cells that ends just before index i (row) or j (column) and files it
    /// by length: 5 or more, exactly 4, or exactly 3. Callers pass the index one past the last cell
    /// of the run.
    /// </summary>
    private void checkFourOrFiveMarch(int num, int i, int j, bool isRow)
    {
        System.Collections.ArrayList tMark = new System.Collections.ArrayList();
        for (int n = 1; n <= num; n++)
        {
            if (isRow)
                tMark.Add(new Vector2(i - n, j));
            else
                tMark.Add(new Vector2(i, j - n));
        }
        if (num >= 5)
        {
            m_FiveMarch.Add(tMark);
        }
        else if (num == 4)
        {
            m_FourMarch.Add(tMark);
        }
        else if (num == 3)
        {
            m_ThreeMarch.Add(tMark);
        }
    }

    /// <summary>
    /// Flattens all spawn-producing shapes into m_OrigMultyExplosionPoint without duplicates, then
    /// empties the order list before makeOrderPairsInGroup refills it.
    /// </summary>
    private void resetOrderPairs()
    {
        m_OrigMultyExplosionPoint.Clear();
        for (int i = 0; i < m_OrigMultyExplosionPairs.Count; i++)
        {
            tryGatherMarch(m_OrigMultyExplosionPoint, (System.Collections.ArrayList)m_OrigMultyExplosionPairs[i], null);
        }
        m_AllOrderExplosionPairs.Clear();
    }

    //相同组合内部的组合消除
    private void makeOrderPairsInGroup()
    {
        // Builds one order entry for each connected group. A group with fewer than two spawn
        // points becomes one wave made of all its cells. Otherwise each spawn point contributes
        // the shape it came from, and the group's other cells are attached to those shapes by a
        // flood fill.
        resetOrderPairs();
        for (int i = 0; i < m_AllExplosionPairList.Count; i++)
        {
            System.Collections.ArrayList group = (System.Collections.ArrayList)m_AllExplosionPairList[i];
            System.Collections.ArrayList multyExplosionCount = new System.Collections.ArrayList();
            System.Collections.ArrayList usedArray2 = new System.Collections.ArrayList();

            for (int j = 0; j < group.Count; j++)
            {
                Vector2 tempPoint = (Vector2)group[j];
                // usedArray2 collects the group's cells that are spawn points of any shape.
                if (m_ItemPoint_All.Contains(tempPoint))
                {
                    usedArray2.Add(tempPoint);
                }
            }
            if (usedArray2.Count < 2)
            {
                System.Collections.ArrayList tempRecordArray1 = new System.Collections.ArrayList();
                System.Collections.ArrayList rArry1 = new System.Collections.ArrayList();
                for (int j = 0; j < group.Count; j++)
                {
                    Vector2 tempPoint = (Vector2)group[j];
                    tempRecordArray1.Add(tempPoint);
                }
                rArry1.Add(tempRecordArray1);
                multyExplosionCount.Add(rArry1);
            }
            else
            {
                System.Collections.ArrayList tempRecordArray = new System.Collections.ArrayList();
                System.Collections.ArrayList resultArray;
                System.Collections.ArrayList usedArray3 = new System.Collections.ArrayList();
                for (int j = 0; j < usedArray2.Count; j++)
                {
                    Vector2 tempPoint = (Vector2)usedArray2[j];
                    // Only the first shape that contains the spawn point is taken. Its cells go
                    // into usedArray3 so the flood fill does not hand them out again.
                    for (int n = 0; n < m_OrigMultyExplosionPairs.Count; n++)
                        if (((System.Collections.ArrayList)m_OrigMultyExplosionPairs[n]).Contains(tempPoint))
                        {
                            System.Collections.ArrayList tArray = (System.Collections.ArrayList)m_OrigMultyExplosionPairs[n];
                            tempRecordArray.Add(tArray);
                            tryGatherMarch(usedArray3, tArray, null);
                            break;
                        }
                }
                // Clone is shallow: resultArray holds the same shape lists as
                // m_OrigMultyExplosionPairs, so cells added through it also appear in those shape
                // lists.
                resultArray = (System.Collections.ArrayList)tempRecordArray.Clone();

                // tArray is the same list object as resultArray[k]. Cells appended by
                // findPointsInGroup raise tArray.Count and are visited in turn, so the fill
                // spreads through them. Shapes earlier in the list reach free cells first.
                for (int k = 0; k < tempRecordArray.Count; k++)
                {
                    System.Collections.ArrayList tArray = (System.Collections.ArrayList)tempRecordArray[k];
                    for (int n = 0; n < tArray.Count; n++)
                    {
                        findPointsInGroup((Vector2)tArray[n], (System.Collections.ArrayList)resultArray[k], group, usedArray3);
                    }
                }
                multyExplosionCount.Add(resultArray);
            }
            // Each group adds exactly one entry, in the order the groups were built.
            m_AllOrderExplosionPairs.Add(multyExplosionCount);
        }
        int all = 0;
        for (int i = 0; i < m_AllOrderExplosionPairs.Count; i++)
        {
            System.Collections.ArrayList tempA1 = m_AllOrderExplosionPairs[i] as System.Collections.ArrayList;
            for (int j = 0; j < tempA1.Count; j++)
            {
                System.Collections.ArrayList tempA2 = tempA1[j] as System.Collections.ArrayList;
                for (int k = 0; k < tempA2.Count; k++)
                {
                    System.Collections.ArrayList tempA3 = tempA2[k] as System.Collections.ArrayList;
                    for (int l = 0; l < tempA3.Count; l++)
                    {
                        all += 1;
                    }
                }
            }
        }
    }

    //相连查找
    private void findPointsInGroup(Vector2 m_pos, System.Collections.ArrayList m_pair, System.Collections.ArrayList m_group, System.Collections.ArrayList m_usedPoints)
    {
        //down
        if (m_pos.x + 1 < 9)
        {
            // Depth-first fill from m_pos over the four neighbours. A neighbour joins m_pair when
            // it is in m_group and not yet in m_usedPoints, and it is marked at once so no other
            // shape or branch takes it. Recursion depth is bounded by the 81 cells of the board.
            Vector2 tempPoint = new Vector2(m_pos.x + 1, m_pos.y);
            if (m_group.Contains(tempPoint) && !m_usedPoints.Contains(tempPoint))
            {
                m_pair.Add(tempPoint);
                m_usedPoints.Add(tempPoint);
                findPointsInGroup(tempPoint, m_pair, m_group, m_usedPoints);
            }
        }
        //left
        if (m_pos.x - 1 >= 0)
        {
            Vector2 tempPoint = new Vector2(m_pos.x - 1, m_pos.y);
            if (m_group.Contains(tempPoint) && !m_usedPoints.Contains(tempPoint))
            {
                m_pair.Add(tempPoint);
                m_usedPoints.Add(tempPoint);
                findPointsInGroup(tempPoint, m_pair, m_group, m_usedPoints);
            }
        }
        //up
        if (m_pos.y + 1 < 9)
        {
            Vector2 tempPoint = new Vector2(m_pos.x, m_pos.y + 1);
            if (m_group.Contains(tempPoint) && !m_usedPoints.Contains(tempPoint))
            {
                m_pair.Add(tempPoint);
                m_usedPoints.Add(tempPoint);
                findPointsInGroup(tempPoint, m_pair, m_group, m_usedPoints);
            }
        }
        //right
        if (m_pos.y - 1 >= 0)
        {
            Vector2 tempPoint = new Vector2(m_pos.x, m_pos.y - 1);
            if (m_group.Contains(tempPoint) && !m_usedPoints.Contains(tempPoint))
            {
                m_pair.Add(tempPoint);
                m_usedPoints.Add(tempPoint);
                findPointsInGroup(tempPoint, m_pair, m_group, m_usedPoints);
            }
        }
    }
    /// <summary>
    /// Overload without the dragon check.
    /// </summary>
    private void TryCombineGroup(System.Collections.ArrayList m_MarchList)
    {
        TryCombineGroup(m_MarchList, false);
    }

    /// <summary>
    /// Seeds one group from the first cell of each entry in the list, unless that cell is already
    /// grouped. The group is grown with CombineGroup and stored in m_AllExplosionPairList.
    /// </summary>
    private void TryCombineGroup(System.Collections.ArrayList m_MarchList, bool isCheckDragon)
    {
        for (int i = 0; i < m_MarchList.Count; i++)
        {

            Vector2 temPoint = (Vector2)((System.Collections.ArrayList)m_MarchList[i])[0];

            if (!m_AllExplosionPointInPairs.Contains(temPoint))
            {
                System.Collections.ArrayList tMarchArry = new System.Collections.ArrayList(16);//相连点组合
                tMarchArry.Add(temPoint);
                m_AllExplosionPointInPairs.Add(temPoint);
                CombineGroup(temPoint, tMarchArry);

                // Dragon mode: the group's cells are read in order until the first one that is
                // empty or not a Dragon. If at least the first cell was a Dragon, a point is
                // recorded. A swapped cell met on the way is taken directly; otherwise the point
                // is the running mean of the Dragon cells read, rounded to the grid.
                if (isCheckDragon)
                {

                    bool isCheckDragonBool = false;
                    Vector2 dragonPointVect = M_Functions.Pos_Unavailable;

                    for (int ip = 0, jp = tMarchArry.Count; ip < jp; ip++)
                    {
                        Vector2 tempIndex = (Vector2)tMarchArry[ip];
                        GameObject temGo = m_gamePlay.ItemPool[(int)tempIndex.x, (int)tempIndex.y];
                        if (temGo == null || temGo.GetComponent<ItemManager>().ItemType != M_ItemType.Dragon)
                        {
                            break;//不是純龍
                        }
                        else
                        {
                            isCheckDragonBool = true;
                            if (tempIndex == m_gamePlay.currentPositionByIndex + Vector2.one * 4 || tempIndex == m_gamePlay.targetPositionByIndex + Vector2.one * 4)
                            {
                                dragonPointVect = tempIndex;
                                break;
                            }
                            if (dragonPointVect == M_Functions.Pos_Unavailable)
                            {
                                dragonPointVect = tempIndex;
                            }
                            else
                            {
                                // Incremental mean: after ip + 1 cells, mean = old * ip/(ip+1) +
                                // new/(ip+1). Cells (2,3), (3,3), (4,3) give (2,3), then (2.5,3),
                                // then (3,3).
                                dragonPointVect = dragonPointVect * 1.0f / (ip + 1) * ip + tempIndex * 1.0f / (ip + 1);
                            }
                        }
                    }

                    if (isCheckDragonBool)
                    {
                        // Rounding snaps the mean to a cell. Mathf.RoundToInt sends halves to the
                        // even neighbour, so (2.5, 3) becomes (2, 3).
                        dragonPointVect.x = Mathf.RoundToInt(dragonPointVect.x);
                        dragonPointVect.y = Mathf.RoundToInt(dragonPointVect.y);
                        m_ItemPoint_Dragon.Add(dragonPointVect);
                    }
                }

                m_AllExplosionPairList.Add(tMarchArry);
            }
        }
    }
    //相连组合
    private void CombineGroup(Vector2 m_pos, System.Collections.ArrayList m_group)
    {
        //down
        if (m_pos.x + 1 < 9)
        {
            // Depth-first flood fill from m_pos. A neighbour joins m_group when it is a matched
            // cell, is not yet in any group, and checkSame finds the same colour. Marking it in
            // m_AllExplosionPointInPairs before recursing stops the fill from cycling. Only
            // matched cells carry the fill, so two same-colour runs join only if they touch.
            Vector2 tempPoint = new Vector2(m_pos.x + 1, m_pos.y);
            if (m_wholeMarch.Contains(tempPoint)
                 && !m_AllExplosionPointInPairs.Contains(tempPoint) && checkSame(m_pos, tempPoint))
            {
                m_AllExplosionPointInPairs.Add(tempPoint);
                tryAddToArray(m_group, tempPoint);
                CombineGroup(tempPoint, m_group);
            }
        }
        //left

        if (m_pos.x - 1 >= 0)
        {
            Vector2 tempPoint = new Vector2(m_pos.x - 1, m_pos.y);
            if (m_wholeMarch.Contains(tempPoint)
                && !m_AllExplosionPointInPairs.Contains(tempPoint) && checkSame(m_pos, tempPoint))
            {
                m_AllExplosionPointInPairs.Add(tempPoint);
                tryAddToArray(m_group, tempPoint);
                CombineGroup(tempPoint, m_group);
            }
        }
        //up
        if (m_pos.y + 1 < 9)
        {
            Vector2 tempPoint = new Vector2(m_pos.x, m_pos.y + 1);
            if (m_wholeMarch.Contains(tempPoint)
                && !m_AllExplosionPointInPairs.Contains(tempPoint) && checkSame(m_pos, tempPoint))
            {
                m_AllExplosionPointInPairs.Add(tempPoint);
                tryAddToArray(m_group, tempPoint);
                CombineGroup(tempPoint, m_group);
            }
        }
        //right
        if (m_pos.y - 1 >= 0)
        {
            Vector2 tempPoint = new Vector2(m_pos.x, m_pos.y - 1);
            if (m_wholeMarch.Contains(tempPoint)
                && !m_AllExplosionPointInPairs.Contains(tempPoint) && checkSame(m_pos, tempPoint))
            {
                m_AllExplosionPointInPairs.Add(tempPoint);
                tryAddToArray(m_group, tempPoint);
                CombineGroup(tempPoint, m_group);
            }
        }
    }

    /// <summary>
    /// True only when both cells hold items of the same colour; an empty cell on either side never
    /// matches. Positions are rounded because they arrive as float vectors.
    /// </summary>
    private bool checkSame(Vector2 m_pos1, Vector2 m_pos2)
    {
        if (ItemPool[Mathf.RoundToInt(m_pos1.x), Mathf.RoundToInt(m_pos1.y)] == null
            || ItemPool[Mathf.RoundToInt(m_pos2.x), Mathf.RoundToInt(m_pos2.y)] == null)
        {
            return false;
        }
        if (ItemPool[Mathf.RoundToInt(m_pos1.x), Mathf.RoundToInt(m_pos1.y)].GetComponent<ItemManager>().m_Color ==
            ItemPool[Mathf.RoundToInt(m_pos2.x), Mathf.RoundToInt(m_pos2.y)].GetComponent<ItemManager>().m_Color)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Merges m_childList into m_wholeList without duplicates, keeping the existing order. Entries
    /// already present are copied to m_repeatArry when it is not null.
    /// </summary>
    public void tryGatherMarch(System.Collections.ArrayList m_wholeList, System.Collections.ArrayList m_childList, System.Collections.ArrayList m_repeatArry)
    {
        for (int i = 0; i < m_childList.Count; i++)
        {
            tryAddToArray(m_wholeList, (Vector2)m_childList[i], m_repeatArry);
        }
    }

    private void tryAddToArray(System.Collections.ArrayList m_array, Vector2 m_pos)
    {
        tryAddToArray(m_array, m_pos, null);
    }

    /// <summary>
    /// Set-style add: Contains compares boxed Vector2 values by component, so two vectors built
    /// from the same indices count as the same cell.
    /// </summary>
    private void tryAddToArray(System.Collections.ArrayList m_array, Vector2 m_pos, System.Collections.ArrayList m_repeatArry)
    {
        if (!m_array.Contains(m_pos))
        {
            m_array.Add(m_pos);
        }
        else
        {
            if (m_repeatArry != null)
            {
                m_repeatArry.Add(m_pos);
            }
        }
    }

    /// <summary>
    /// 检查特殊交换生成点
    /// </summary>
    public void checkExchangeExplosion(GameObject targetItem, GameObject currentItem)
    {
        // explosionMode starts at 1000. The current item's type adds the tens digit (cross 10,
        // either four 20, square 30, five 0), and the target item's type adds the units digit (1,
        // 2, 3, 0). A cross swapped onto a four gives 1012 and a four onto a cross gives 1021, and
        // both take the same branch.
        System.Collections.ArrayList m_ExchangeItemArry = new System.Collections.ArrayList(64);
        m_typeCur = m_gamePlay.m_typeCur;
        m_typeTar = m_gamePlay.m_typeTar;
        currentPositionByIndex = m_gamePlay.currentPositionByIndex;
        targetPositionByIndex = m_gamePlay.targetPositionByIndex;
        // This is M_GamePlay's own list object, so entries appended below are visible there at
        // once.
        m_MultyExplosionList = m_gamePlay.m_MultyExplosionList;
        // Cleared at the start, so the duplicate checks below only see cells added for this swap.
        m_MultyExplosionMarch.Clear();

        // Cells for the colour-clear modes (1000, 1001/1010, 1002/1020, 1003/1030 and 1050); they
        // are handed to M_GamePlay as m_FiveMarchMultyExploList.
        System.Collections.ArrayList tExplosionArry = new System.Collections.ArrayList(64);

        int explosionMode = 1000;
        bool m_FiveMarch_Check = false;
        bool m_FiveMarch_Target_Check = false;
        bool isSquareLaunch = false;

        switch (m_typeCur)
        {
            case M_ItemType.FiveMarch:
                explosionMode = explosionMode;
                break;
            case M_ItemType.CrossMarch:
                explosionMode += 10;
                break;
            case M_ItemType.FourMarch_Column:
                // isSquareLaunch records that a vertical four took part. Only modes 1023 and 1032
                // read it, to choose the effect style.
                isSquareLaunch = true;
                explosionMode += 20;
                break;
            case M_ItemType.FourMarch_Row:
                explosionMode += 20;
                break;
            case M_ItemType.SquareMarch:
                // The square item is kept so it can be launched or destroyed; when both items are
                // squares, the current one comes first.
                m_ExchangeItemArry.Add(currentItem);
                explosionMode += 30;
                break;
            default://沒有五格
                m_FiveMarch_Check = true;
                break;
        }
        switch (m_typeTar)
        {
            case M_ItemType.FiveMarch:
                explosionMode = explosionMode;
                break;
            case M_ItemType.CrossMarch:
                explosionMode += 1;
                break;
            case M_ItemType.FourMarch_Column:
                isSquareLaunch = true;
                explosionMode += 2;
                break;
            case M_ItemType.FourMarch_Row:
                explosionMode += 2;
                break;
            case M_ItemType.SquareMarch:
                m_ExchangeItemArry.Add(targetItem);
                explosionMode += 3;
                break;
            default:
                m_FiveMarch_Target_Check = true;
                break;
        }

        // A side without a special type overrides every combination; for example, a FiveMarch
        // swapped with a plain item gives 1050.
        if (m_FiveMarch_Check || m_FiveMarch_Target_Check)
        {
            explosionMode = 1050;
        }

        System.Collections.ArrayList tempPointArry = new System.Collections.ArrayList(64);
        Vector2 targetPosition = targetPositionByIndex + Vector2.one * 4;
        Vector2 currentPosition = currentPositionByIndex + Vector2.one * 4;
        Vector2 sameColorTarget = Vector2.zero;

        // For 1050 with a non-special current item, the origin cell becomes the current cell. In
        // every other mode targetPosition and sameColorTarget both stay the target cell.
        if (m_FiveMarch_Check)
        {
            sameColorTarget = targetPosition;
            targetPosition = currentPositionByIndex + Vector2.one * 4;
        }
        else
        {
            sameColorTarget = targetPosition;
        }

        // Each entry added to m_MultyExplosionList starts with the origin cell and then the int
        // mode code; the area modes then list the cells to clear.
        tempPointArry.Add(targetPosition);

        // Two FiveMarch items: every item with a type below FiveMarch goes to the colour-clear
        // list, scanned row by row.
        if (explosionMode == 1000)
        {
            //炸彈交換
            tempPointArry.Add(1000);
            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 9; j++)
                {
                    if (ItemPool[j, i] != null && ItemPool[j, i].GetComponent<ItemManager>().ItemType < M_ItemType.FiveMarch
                        && !m_MultyExplosionMarch.Contains(new Vector2(j, i)))
                        tExplosionArry.Add(new Vector2(j, i));
                }
            }
            m_MultyExplosionList.Add(tempPointArry);
        }
        else if (explosionMode == 1001 || explosionMode == 1010)
        {
            //#1		同彩球交換+炸彈
            tempPointArry.Add(1001);
            // The colour comes from the non-FiveMarch side: the target item's colour, or the
            // current item's colour when the target is the FiveMarch. Cells are scanned from y = 8
            // down to 0.
            M_ItemColor tempColor = targetItem.GetComponent<ItemManager>().m_Color;

            if (m_typeTar == M_ItemType.FiveMarch)
            {
                tempColor = currentItem.GetComponent<ItemManager>().m_Color;
            }

            for (int i = 8; i >= 0; i--)
            {
                for (int j = 0; j < 9; j++)
                {
                    if (ItemPool[j, i] != null && ItemPool[j, i].GetComponent<ItemManager>().m_Color == tempColor
                        && !m_MultyExplosionMarch.Contains(new Vector2(j, i)))
                        tExplosionArry.Add(new Vector2(j, i));
                }
            }
            m_MultyExplosionList.Add(tempPointArry);

        }
        else if (explosionMode == 1002 || explosionMode == 1020)
        {
            //#2		同彩球交換+十字
            tempPointArry.Add(1002);
            // Same colour choice and scan order as mode 1001.
            M_ItemColor tempColor = targetItem.GetComponent<ItemManager>().m_Color;
            if (m_typeTar == M_ItemType.FiveMarch)
            {
                tempColor = currentItem.GetComponent<ItemManager>().m_Color;
            }
            for (int i = 8; i >= 0; i--)
            {
                for (int j = 0; j < 9; j++)
                {
                    if (ItemPool[j, i] != null && ItemPool[j, i].GetComponent<ItemManager>().m_Color == tempColor
                        && !m_MultyExplosionMarch.Contains(ItemPool[j, i]))
                        tExplosionArry.Add(new Vector2(j, i));
                }
            }
            m_MultyExplosionList.Add(tempPointArry);
        }
        else if (explosionMode == 1003 || explosionMode == 1030)
        {
            //#3		同彩球交換+4格
            tempPointArry.Add(1003);

            // Same colour choice and scan order as mode 1001.
            M_ItemColor tempColor = targetItem.GetComponent<ItemManager>().m_Color;

            if (m_typeTar == M_ItemType.FiveMarch)
            {
                tempColor = currentItem.GetComponent<ItemManager>().m_Color;
            }

            for (int i = 8; i >= 0; i--)
            {
                for (int j = 0; j < 9; j++)
                {
                    if (ItemPool[j, i] != null && ItemPool[j, i].GetComponent<ItemManager>().m_Color == tempColor
                        && !m_MultyExplosionMarch.Contains(new Vector2(j, i)))
                        tExplosionArry.Add(new Vector2(j, i));
                }
            }
            m_MultyExplosionList.Add(tempPointArry);
        }
        else if (explosionMode == 1011)
        {
            //#4		十交换+炸弹	
            targetItem.GetComponent<ItemManager>().ItemType = M_ItemType.Normal;

            tempPointArry.Add(1011);
            // Cross with cross: a 5x5 block centred on the target cell, clipped to the board. A
            // cell is taken if its floor is BossBlock, if it holds a non-Dragon item, or if it
            // holds a Dragon on Lock1 or Lock2 floor.
            for (int i = -2; i < 3; i++)
            {
                if (targetPosition.x + i >= 0 && targetPosition.x + i < 9)
                {
                    for (int j = -2; j < 3; j++)
                    {
                        if (targetPosition.y + j >= 0 && targetPosition.y + j < 9)
                        {
                            if ((ItemPool[(int)targetPosition.x + i, (int)targetPosition.y + j] != null
                                 && (ItemPool[(int)targetPosition.x + i, (int)targetPosition.y + j].GetComponent<ItemManager>().ItemType != M_ItemType.Dragon
                                || m_gamePlay.FloorPool[(int)targetPosition.x + i, (int)targetPosition.y + j].SquareState == M_SquareState.Lock2
                                || m_gamePlay.FloorPool[(int)targetPosition.x + i, (int)targetPosition.y + j].SquareState == M_SquareState.Lock1))
                                || m_gamePlay.FloorPool[(int)targetPosition.x + i, (int)targetPosition.y + j].SquareState == M_SquareState.BossBlock)
                                if (!m_MultyExplosionMarch.Contains(new Vector2((int)targetPosition.x + i, (int)targetPosition.y + j)))
                                {
                                    tempPointArry.Add(new Vector2((int)targetPosition.x + i, (int)targetPosition.y + j));
                                    m_MultyExplosionMarch.Add(new Vector2((int)targetPosition.x + i, (int)targetPosition.y + j));
                                }
                        }
                    }
                }
            }
            m_MultyExplosionList.Add(tempPointArry);
        }
        else if (explosionMode == 1012 || explosionMode == 1021)
        {
            //#5		十交换+十	
            tempPointArry.Add(1012);

            // Cross with four: for each offset k in -1..1, the whole column x + k and the whole
            // row y + k, giving three columns and three rows; target (4,4) covers columns 3 to 5
            // and rows 3 to 5. A BossBlock floor is taken even without an item, and the duplicate
            // list keeps crossings from being listed twice.
            for (int k = -1; k < 2; k++)
            {
                if (targetPosition.x + k >= 0 && targetPosition.x + k < 9)
                {
                    for (int i = 0; i < 9; i++)
                    {
                        if (m_gamePlay.FloorPool[(int)targetPosition.x + k, i].SquareState == M_SquareState.BossBlock
                                && !m_MultyExplosionMarch.Contains(new Vector2((int)targetPosition.x + k, i)))
                        {
                            tempPointArry.Add(new Vector2((int)targetPosition.x + k, i));
                            m_MultyExplosionMarch.Add(new Vector2((int)targetPosition.x + k, i));
                        }
                        else if (!m_MultyExplosionMarch.Contains(new Vector2((int)targetPosition.x + k, i))
                            && ItemPool[(int)targetPosition.x + k, i] != null
                            && (ItemPool[(int)targetPosition.x + k, i].GetComponent<ItemManager>().ItemType != M_ItemType.Dragon
                            || m_gamePlay.FloorPool[(int)targetPosition.x + k, i].SquareState == M_SquareState.Lock2
                            || m_gamePlay.FloorPool[(int)targetPosition.x + k, i].SquareState == M_SquareState.Lock1))
                        {
                            tempPointArry.Add(new Vector2((int)targetPosition.x + k, i));
                            m_MultyExplosionMarch.Add(new Vector2((int)targetPosition.x + k, i));
                        }
                    }
                }
                if (targetPosition.y + k >= 0 && targetPosition.y + k < 9)
                {
                    for (int i = 0; i < 9; i++)
                    {
                        if (m_gamePlay.FloorPool[i, (int)targetPosition.y + k].SquareState == M_SquareState.BossBlock
                                 && !m_MultyExplosionMarch.Contains(new Vector2(i, (int)targetPosition.y + k)))
                        {
                            tempPointArry.Add(new Vector2(i, (int)targetPosition.y + k));
                            m_MultyExplosionMarch.Add(new Vector2(i, (int)targetPosition.y + k));
                        }
                        else if (!m_MultyExplosionMarch.Contains(new Vector2(i, (int)targetPosition.y + k))
                            && ItemPool[i, (int)targetPosition.y + k] != null
                            && (ItemPool[i, (int)targetPosition.y + k].GetComponent<ItemManager>().ItemType != M_ItemType.Dragon
                            || m_gamePlay.FloorPool[i, (int)targetPosition.y + k].SquareState == M_SquareState.Lock2
                            || m_gamePlay.FloorPool[i, (int)targetPosition.y + k].SquareState == M_SquareState.Lock1))
                        {
                            tempPointArry.Add(new Vector2(i, (int)targetPosition.y + k));
                            m_MultyExplosionMarch.Add(new Vector2(i, (int)targetPosition.y + k));
                        }
                    }
                }
            }
            m_MultyExplosionList.Add(tempPointArry);
        }
        else if (explosionMode == 1013 || explosionMode == 1031)
        {
            //#6		十交换+竖1，竖2十字+竖1
            Vector2 temPos = FindSquareMarchTarget(0);
            // Cross with square: the square item flies to a cell chosen by FindSquareMarchTarget.
            // The 10000 marker means no target was found, and then the square is destroyed
            // instead. This mode adds no entry to m_MultyExplosionList.
            if (temPos == Vector2.one * 10000)
            {
                Destroy(m_ExchangeItemArry[0] as GameObject);
            }
            else
            {
                // Counts one more running square effect on M_GamePlay before the coroutine starts.
                m_gamePlay.explosionCount += 1;
                StartCoroutine(MoveEffectManager.Instance.squareMarchEffect(m_ExchangeItemArry[0] as GameObject, temPos, (int)SquareEffectStyle.Change));
                // The target grid cell is emptied, so the flying square is no longer indexed
                // there.
                ItemPool[Mathf.RoundToInt(targetPosition.x), Mathf.RoundToInt(targetPosition.y)] = null;
            }
            // The item that is not the square is destroyed, and the grid cell paired with it here
            // is emptied.
            if (m_ExchangeItemArry[0] as GameObject == currentItem)
            {
                Destroy(targetItem);
                ItemPool[Mathf.RoundToInt(sameColorTarget.x), Mathf.RoundToInt(sameColorTarget.y)] = null;
            }
            else
            {
                Destroy(currentItem);
                ItemPool[Mathf.RoundToInt(currentPosition.x), Mathf.RoundToInt(currentPosition.y)] = null;
            }
            // Fixed award of 1500 points, shown at the target position scaled by UnitScale.
            levelManager.addScore(1500, targetPositionByIndex * m_gamePlay.UnitScale, 0.2f, Common_Expand.getScoreColor(targetItem));
        }
        else if (explosionMode == 1022)
        {
            //#7		龙交换+炸弹
            tempPointArry.Add(1022);

            // Four with four: the target item is demoted to Normal and its SkeletonAnimation
            // child, if any, is destroyed. Then the full row and the full column through the
            // target cell are collected.
            targetItem.GetComponent<ItemManager>().ItemType = M_ItemType.Normal;
            SkeletonAnimation targetAnimation = targetItem.GetComponentInChildren<SkeletonAnimation>();

            if (targetAnimation != null)
            {
                Destroy(targetAnimation.gameObject);
            }

            for (int i = 0; i < 9; i++)
            {
                // BossBlock floors on the row and the column are added first; the item checks
                // after them skip those cells through the duplicate list.
                if (m_gamePlay.FloorPool[i, (int)sameColorTarget.y].SquareState == M_SquareState.BossBlock
                     && !m_MultyExplosionMarch.Contains(new Vector2(i, (int)sameColorTarget.y)))
                {
                    tempPointArry.Add(new Vector2(i, (int)sameColorTarget.y));
                    m_MultyExplosionMarch.Add(new Vector2(i, (int)sameColorTarget.y));
                }
                if (m_gamePlay.FloorPool[(int)sameColorTarget.x, i].SquareState == M_SquareState.BossBlock
                     && !m_MultyExplosionMarch.Contains(new Vector2((int)sameColorTarget.x, i)))
                {
                    tempPointArry.Add(new Vector2((int)sameColorTarget.x, i));
                    m_MultyExplosionMarch.Add(new Vector2((int)sameColorTarget.x, i));
                }
                //旁一行

                if (!m_MultyExplosionMarch.Contains(new Vector2(i, (int)sameColorTarget.y))
                    && ItemPool[i, (int)sameColorTarget.y] != null
                    && (ItemPool[i, (int)sameColorTarget.y].GetComponent<ItemManager>().ItemType != M_ItemType.Dragon
                    || m_gamePlay.FloorPool[i, (int)sameColorTarget.y].SquareState == M_SquareState.Lock2
                    || m_gamePlay.FloorPool[i, (int)sameColorTarget.y].SquareState == M_SquareState.Lock1))
                {
                    tempPointArry.Add(new Vector2(i, (int)sameColorTarget.y));
                    m_MultyExplosionMarch.Add(new Vector2(i, (int)sameColorTarget.y));
                }
                //旁一列
                if (!m_MultyExplosionMarch.Contains(new Vector2((int)sameColorTarget.x, i))
                    && ItemPool[(int)sameColorTarget.x, i] != null
                    && (ItemPool[(int)sameColorTarget.x, i].GetComponent<ItemManager>().ItemType != M_ItemType.Dragon
                    || m_gamePlay.FloorPool[(int)sameColorTarget.x, i].SquareState == M_SquareState.Lock2
                    || m_gamePlay.FloorPool[(int)sameColorTarget.x, i].SquareState == M_SquareState.Lock1))
                {
                    tempPointArry.Add(new Vector2((int)sameColorTarget.x, i));
                    m_MultyExplosionMarch.Add(new Vector2((int)sameColorTarget.x, i));
                }
            }
            m_MultyExplosionList.Add(tempPointArry);
        }
        else if (explosionMode == 1023 || explosionMode == 1032)
        {
            //#8		交换龙+4格横杠，交换龙+4格竖杠
            Vector2 temPos = FindSquareMarchTarget(0);
            // Four with square: the same launch as mode 1013, with effect style 2 when a vertical
            // four took part and 3 otherwise.
            if (temPos == Vector2.one * 10000)
            {
                Destroy(m_ExchangeItemArry[0] as GameObject);
            }
            else
            {
                int type = 3;
                if (isSquareLaunch)
                {
                    type = 2;
                }
                m_gamePlay.explosionCount += 1;
                StartCoroutine(MoveEffectManager.Instance.squareMarchEffect(m_ExchangeItemArry[0] as GameObject, temPos, type));
                ItemPool[Mathf.RoundToInt(targetPosition.x), Mathf.RoundToInt(targetPosition.y)] = null;
            }

            if (m_ExchangeItemArry[0] as GameObject == currentItem)
            {
                Destroy(targetItem);
                ItemPool[Mathf.RoundToInt(sameColorTarget.x), Mathf.RoundToInt(sameColorTarget.y)] = null;
            }
            else
            {
                Destroy(currentItem);
                ItemPool[Mathf.RoundToInt(currentPosition.x), Mathf.RoundToInt(currentPosition.y)] = null;
            }
            levelManager.addScore(1500, targetPositionByIndex * m_gamePlay.UnitScale, 0.2f, Common_Expand.getScoreColor(targetItem));
        }
        else if (explosionMode == 1033)
        {
            //#9		交换龙+4格竖杠
            Vector2 temPos = FindSquareMarchTarget(0);
            // Two squares: both are launched at separate targets, then a third square in the first
            // square's colour is created on the target cell and launched as well. Each
            // FindSquareMarchTarget call records its pick in UseredTarget, so no cell is picked
            // twice.
            if (temPos == Vector2.one * 10000)
            {
                Destroy(m_ExchangeItemArry[0] as GameObject);
            }
            else
            {
                m_gamePlay.explosionCount += 1;
                StartCoroutine(MoveEffectManager.Instance.squareMarchEffect(m_ExchangeItemArry[0] as GameObject, temPos, (int)SquareEffectStyle.Combo));
                ItemPool[Mathf.RoundToInt(currentPosition.x), Mathf.RoundToInt(currentPosition.y)] = null;
            }

            Vector2 temPos1 = FindSquareMarchTarget(0);
            if (temPos1 == Vector2.one * 10000)
            {
                Destroy(m_ExchangeItemArry[1] as GameObject);
            }
            else
            {
                m_gamePlay.explosionCount += 1;
                StartCoroutine(MoveEffectManager.Instance.squareMarchEffect(m_ExchangeItemArry[1] as GameObject, temPos1, (int)SquareEffectStyle.Combo));
                ItemPool[Mathf.RoundToInt(sameColorTarget.x), Mathf.RoundToInt(sameColorTarget.y)] = null;
            }
            GameObject squareItem = m_gamePlay.CreateSquareItem(sameColorTarget, (m_ExchangeItemArry[0] as GameObject).GetComponent<ItemManager>().m_Color);
            Vector2 temPos2 = FindSquareMarchTarget(0);
            if (temPos2 != Vector2.one * 10000)
            {
                m_gamePlay.explosionCount += 1;
                StartCoroutine(MoveEffectManager.Instance.squareMarchEffect(squareItem, temPos2, (int)SquareEffectStyle.Combo));
                ItemPool[Mathf.RoundToInt(sameColorTarget.x), Mathf.RoundToInt(sameColorTarget.y)] = null;
            }
            levelManager.addScore(1500, targetPositionByIndex * m_gamePlay.UnitScale, 0.2f, Common_Expand.getScoreColor(targetItem));
        }
        else if (explosionMode == 1050)
        {
            //#0		彩球全消
            tempPointArry.Add(1050);
            // The colour is the current cell's colour when it holds a Normal item, otherwise the
            // target cell's colour. Every item of that colour goes to the colour-clear list.
            M_ItemColor tempColor = M_ItemColor.Color_Null;
            if (ItemPool[(int)currentPositionByIndex.x + 4, (int)currentPositionByIndex.y + 4].GetComponent<ItemManager>().ItemType == M_ItemType.Normal)
            {
                tempColor = ItemPool[(int)currentPositionByIndex.x + 4, (int)currentPositionByIndex.y + 4].GetComponent<ItemManager>().m_Color;
            }
            else
            {
                tempColor = ItemPool[(int)targetPositionByIndex.x + 4, (int)targetPositionByIndex.y + 4].GetComponent<ItemManager>().m_Color;
            }

            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 9; j++)
                {
                    if (ItemPool[j, i] != null && ItemPool[j, i].GetComponent<ItemManager>().m_Color == tempColor
                        && !m_MultyExplosionMarch.Contains(new Vector2(j, i)))
                        tExplosionArry.Add(new Vector2(j, i));
                }
            }
            m_MultyExplosionList.Add(tempPointArry);
        }


        // Both swap types are reset to Normal here and in M_GamePlay, so the next checkMatch does
        // not treat the same pair as a special swap again.
        m_typeCur = M_ItemType.Normal;
        m_typeTar = M_ItemType.Normal;
        m_gamePlay.m_typeTar = m_typeTar;
        m_gamePlay.m_typeCur = m_typeCur;
        m_gamePlay.m_MultyExplosionList = m_MultyExplosionList;
        m_gamePlay.m_FiveMarchMultyExploList = tExplosionArry;
        m_gamePlay.m_MultyExplosionMarch = m_MultyExplosionMarch;
    }


	/// <summary>
	/// Removes from m_wholeList every cell that appears in m_MultyCreateList. Stepping i back after
	/// RemoveAt re-checks the element that moved into slot i: removing index 2 of [a,b,c,d] shifts
	/// d into index 2, which the loop would otherwise skip.
	/// </summary>
	public void tryRemoveCreatePoint(System.Collections.ArrayList m_wholeList , System.Collections.ArrayList m_MultyCreateList){
		if(m_MultyCreateList.Count > 0){
			for(int i = 0;i < m_wholeList.Count;i++){
				if(m_MultyCreateList.Contains((Vector2)m_wholeList[i])){
					m_wholeList.RemoveAt(i);i = i-1;
				}
			}
		}
	}

    //检查组合炸弹效果
    public System.Collections.ArrayList checkMultyExplosion(GameObject m_item, Vector2 m_pos)
    {
        // Overload with no excluded cells, not a stone and not a square attack.
        return checkMultyExplosion(m_item, m_pos, new System.Collections.ArrayList(), false, false);
    }

    //检查组合炸弹效果
    public System.Collections.ArrayList checkMultyExplosion(GameObject m_item, Vector2 m_pos, bool isStone)
    {
        // Overload with no excluded cells and not a square attack.
        return checkMultyExplosion(m_item, m_pos, new System.Collections.ArrayList(), isStone, false);
    }

    /// <summary>
    /// Overload that keeps the given exclusion list and is not a square attack.
    /// </summary>
    public System.Collections.ArrayList checkMultyExplosion(GameObject m_item, Vector2 m_pos, System.Collections.ArrayList m_pair, bool isStone)
    {
        return checkMultyExplosion(m_item, m_pos, m_pair, isStone, false);
    }

    /// <summary>
    /// Works out what one triggered special item at m_pos clears. Cells already in m_wholeMarch,
    /// m_MultyExplosionMarch or m_pair are skipped, and every new cell is added to the first two,
    /// so chained explosions never list a cell twice. Returns [explosion entries, cells]. Each
    /// entry is [m_pos, mode, cells...], with mode 0 for FiveMarch, 1 CrossMarch, 2
    /// FourMarch_Column, 3 FourMarch_Row and 4 SquareMarch.
    /// </summary>
    public System.Collections.ArrayList checkMultyExplosion(GameObject m_item, Vector2 m_pos, System.Collections.ArrayList m_pair, bool isStone, bool isSquareAttack)
    {
		// The triggering cell itself is taken out of the exclusion list unless the item is a
		// Stone.
		if(m_pair.Contains(m_pos) && m_item.GetComponent<ItemManager>().ItemType != M_ItemType.Stone){
            m_pair.Remove(m_pos);
        }

        System.Collections.ArrayList explosionList = new System.Collections.ArrayList();

        if (m_item == null)
        {
            return explosionList;
        }
        System.Collections.ArrayList tExplosionArry = new System.Collections.ArrayList();
        System.Collections.ArrayList m_Tem = new System.Collections.ArrayList();
        M_ItemType iType = m_item.GetComponent<ItemManager>().ItemType;

        // Normal and Dragon items have no explosion, and an item on Lock1 floor does not fire
        // unless this is a square attack. These cases return an empty list.
        if (iType == M_ItemType.Normal || iType == M_ItemType.Dragon ||
            (!isSquareAttack && m_gamePlay.FloorPool[Mathf.RoundToInt(m_pos.x), Mathf.RoundToInt(m_pos.y)].SquareState == M_SquareState.Lock1))
        {
            return explosionList;
        }

        // The shared lists are taken from M_GamePlay by reference and written back at the end.
        ItemPool = m_gamePlay.ItemPool;
        m_wholeMarch = m_gamePlay.m_wholeMarch;
        m_MultyExplosionMarch = m_gamePlay.m_MultyExplosionMarch;
        m_MultyExplosionList = m_gamePlay.m_MultyExplosionList;


        int temX = Mathf.RoundToInt(m_pos.x);
        int temY = Mathf.RoundToInt(m_pos.y);
        System.Collections.ArrayList tempPointArry = new System.Collections.ArrayList();
        tempPointArry.Add(m_pos);
        int mode = 0;
        switch (iType)
        {
            case M_ItemType.FiveMarch:
                mode = 0;
                tempPointArry.Add(mode);
                // The colour to clear comes from the item that LevelManager.RandomItem returns,
                // not from the FiveMarch item itself.
                M_ItemColor tempColor = LevelManager.Instance.RandomItem().GetComponent<ItemManager>().m_Color;
                for (int i = 0; i < 9; i++)
                {
                    for (int j = 0; j < 9; j++)
                    {
                        if (ItemPool[i, j] != null && ItemPool[i, j].GetComponent<ItemManager>().m_Color == tempColor
                            && !m_wholeMarch.Contains(new Vector2(i, j)) && !m_MultyExplosionMarch.Contains(new Vector2(i, j))
                            && !m_pair.Contains(new Vector2(i, j))
                            )
                        {
                            m_wholeMarch.Add(new Vector2(i, j));
                            tempPointArry.Add(new Vector2(i, j));
                            m_MultyExplosionMarch.Add(new Vector2(i, j));
                            tExplosionArry.Add(new Vector2(i, j));
                        }
                    }
                }
                m_MultyExplosionList.Add(tempPointArry);
                m_Tem.Add(tempPointArry);
                break;
            case M_ItemType.CrossMarch:
                mode = 1;
                tempPointArry.Add(mode);

                // CrossMarch clears the 3x3 block around m_pos, clipped to the board. A cell
                // counts if it holds a non-Dragon item, a Dragon on Lock1 or Lock2 floor, or an
                // empty BossBlock floor.
                for (int i = -1; i < 2; i++)
                {
                    if (m_pos.x + i >= 0 && m_pos.x + i < 9)
                    {
                        for (int k = -1; k < 2; k++)
                        {
                            if (m_pos.y + k >= 0 && m_pos.y + k < 9)
                            {
                                if (ItemPool[(int)m_pos.x + i, (int)m_pos.y + k] != null ||
                                    m_gamePlay.FloorPool[(int)m_pos.x + i, (int)m_pos.y + k].SquareState == M_SquareState.BossBlock)
                                {
                                    if ((ItemPool[(int)m_pos.x + i, (int)m_pos.y + k] != null ?
                                          ItemPool[Mathf.RoundToInt(m_pos.x) + i, Mathf.RoundToInt(m_pos.y) + k]
                                          .GetComponent<ItemManager>().ItemType != M_ItemType.Dragon ||
                                          m_gamePlay.FloorPool[(int)m_pos.x + i, (int)m_pos.y + k].SquareState == M_SquareState.Lock2 ||
                                          m_gamePlay.FloorPool[(int)m_pos.x + i, (int)m_pos.y + k].SquareState == M_SquareState.Lock1
                                          : true)
                                        && !m_wholeMarch.Contains(new Vector2(m_pos.x + i, m_pos.y + k))
                                         && !m_MultyExplosionMarch.Contains(new Vector2(m_pos.x + i, m_pos.y + k))
                                        && !m_pair.Contains(new Vector2((int)m_pos.x + i, (int)m_pos.y + k))
                                        )
                                    {
                                        m_wholeMarch.Add(new Vector2(m_pos.x + i, m_pos.y + k));
                                        tempPointArry.Add(new Vector2(m_pos.x + i, m_pos.y + k));
                                        m_MultyExplosionMarch.Add(new Vector2(m_pos.x + i, m_pos.y + k));
                                        tExplosionArry.Add(new Vector2(m_pos.x + i, m_pos.y + k));
                                    }
                                }
                            }
                        }
                    }
                }
                m_MultyExplosionList.Add(tempPointArry);
                m_Tem.Add(tempPointArry);
                break;
            //list row
            case M_ItemType.FourMarch_Column:
                mode = 2;
                tempPointArry.Add(mode);
                for (int i = 0; i < 9; i++)
                {
                    // The whole column x = temX, with the same item and BossBlock rules as the
                    // cross.
                    if (ItemPool[temX, i] != null || m_gamePlay.FloorPool[temX, i].SquareState == M_SquareState.BossBlock)
                    {
                        if ((ItemPool[temX, i] != null ? ItemPool[temX, i].GetComponent<ItemManager>().ItemType != M_ItemType.Dragon
                            || m_gamePlay.FloorPool[temX, i].SquareState == M_SquareState.Lock2
                            || m_gamePlay.FloorPool[temX, i].SquareState == M_SquareState.Lock1 : true)
                            && !m_wholeMarch.Contains(new Vector2(temX, i))
                            && !m_MultyExplosionMarch.Contains(new Vector2(temX, i))
                            && !m_pair.Contains(new Vector2(temX, i))
                            )
                        {
                            m_wholeMarch.Add(new Vector2(temX, i));
                            tempPointArry.Add(new Vector2(temX, i));
                            m_MultyExplosionMarch.Add(new Vector2(temX, i));
                            tExplosionArry.Add(new Vector2(temX, i));
                        }
                    }
                }

                m_MultyExplosionList.Add(tempPointArry);
                m_Tem.Add(tempPointArry);

                break;
            //list column
            case M_ItemType.FourMarch_Row:
                mode = 3;
                tempPointArry.Add(mode);
                for (int i = 0; i < 9; i++)
                {
                    // The whole row y = temY, with the same rules.
                    if (ItemPool[i, temY] != null || m_gamePlay.FloorPool[i, temY].SquareState == M_SquareState.BossBlock)

                        if ((ItemPool[i, temY] != null ? ItemPool[i, temY].GetComponent<ItemManager>().ItemType != M_ItemType.Dragon
                            || m_gamePlay.FloorPool[i, temY].SquareState == M_SquareState.Lock2
                            || m_gamePlay.FloorPool[i, temY].SquareState == M_SquareState.Lock1 : true)
                            && !m_wholeMarch.Contains(new Vector2(i, temY))
                            && !m_MultyExplosionMarch.Contains(new Vector2(i, temY))
                            && !m_pair.Contains(new Vector2(i, temY)))
                        {
                            m_wholeMarch.Add(new Vector2(i, temY));
                            tempPointArry.Add(new Vector2(i, temY));
                            m_MultyExplosionMarch.Add(new Vector2(i, temY));
                            tExplosionArry.Add(new Vector2(i, temY));
                        }
                }
                m_MultyExplosionList.Add(tempPointArry);
                m_Tem.Add(tempPointArry);
                break;
            //square
            case M_ItemType.SquareMarch:
                mode = 4;
                tempPointArry.Add(mode);

                // A square lists only its own cell here.
                m_wholeMarch.Add(new Vector2(m_pos.x, m_pos.y));
                tempPointArry.Add(new Vector2(m_pos.x, m_pos.y));
                m_MultyExplosionMarch.Add(new Vector2(m_pos.x, m_pos.y));
                tExplosionArry.Add(new Vector2(m_pos.x, m_pos.y));
                m_MultyExplosionList.Add(tempPointArry);
                m_Tem.Add(tempPointArry);
                break;
            // Specail items call AddMagic and add no entry, so the first returned list stays
            // empty.
            case M_ItemType.Specail:
                m_item.GetComponent<ItemManager>().AddMagic();
                break;
            default:
                break;
        }
        // explosionList[0] holds zero or one entries; explosionList[1] holds the cells newly taken
        // by this explosion.
        explosionList.Add(m_Tem);
        explosionList.Add(tExplosionArry);
        m_gamePlay.m_MultyExplosionList = m_MultyExplosionList;
        m_gamePlay.m_wholeMarch = m_wholeMarch;
        m_gamePlay.m_MultyExplosionMarch = m_MultyExplosionMarch;

        return explosionList;
    }
    #endregion

    #region 工具接口
    /// <summary>
    /// 查找Squre March点
    /// 特殊
    /// </summary>
    public Vector2 FindSquareMarchTarget(int n)
    {
        // Overload for ordinary square targets rather than bless picks.
        return FindSquareMarchTarget(n, false);
    }

    /// <summary>
    /// Picks the cell a flying square aims at and records it in UseredTarget. The first non-bless
    /// call tries level goals in a fixed priority; after that, random cells are tried, with n
    /// counting the attempts. Returns Vector2.one * 10000 and sets NoMoreTarget when nothing is
    /// found.
    /// </summary>
    public Vector2 FindSquareMarchTarget(int n, bool isBless)
    {
        // Goals are tried only on the first non-bless call. Recursive retries pass n > 0 and go
        // straight to the random picks.
        if (!isBless && n == 0)
        {
            // Goal scans start from a random cell and wrap with % 9, so ties are broken from a
            // random place: a start x of 7 plus j = 3 reads x = 1.
            int temX = M_Functions.RandomInt(9);
            int temY = M_Functions.RandomInt(9);

            // Boss mode: the boss centre is returned only once, and LevelManager.isBatTryHurtBoss
            // is raised when it is.
            if (levelManager.isModBoss)
            {
                if (!UseredTarget.Contains(m_gamePlay.m_BossCenter))
                {
                    UseredTarget.Add(m_gamePlay.m_BossCenter);
                    levelManager.isBatTryHurtBoss = true;
                    return m_gamePlay.m_BossCenter;
                }
            }
            // Bomb box mode: the first BombBox item not yet targeted.
            if (levelManager.isMod_BombBox)
            {
                for (int j = 0; j < 9; j++)
                {
                    for (int k = 0; k < 9; k++)
                    {
                        Vector2 temIndex = new Vector2((temX + j) % 9, (temY + k) % 9);
                        if (m_gamePlay.ItemPool[(temX + j) % 9, (temY + k) % 9] != null && m_gamePlay.ItemPool[(temX + j) % 9, (temY + k) % 9].GetComponent<ItemManager>().ItemType == M_ItemType.BombBox && !UseredTarget.Contains(temIndex))
                        {
                            UseredTarget.Add(temIndex);
                            return temIndex;
                        }
                    }
                }
            }
            // Key, collect and the default goal list exclude each other, and if the chosen one
            // finds nothing the random picks run. Key mode returns a Frozen2 floor with an item as
            // soon as one is seen, and keeps the first Frozen1 one as a fallback. Vector2.one *
            // 100 means none found, since no grid index can take that value.
            if (levelManager.isModKey)
            {
                Vector2 tempVect = Vector2.one * 100;

                for (int j = 0; j < 9; j++)
                {
                    for (int k = 0; k < 9; k++)
                    {
                        Vector2 temIndex = new Vector2((temX + j) % 9, (temY + k) % 9);

                        if (m_gamePlay.FloorPool[(temX + j) % 9, (temY + k) % 9].SquareState == M_SquareState.Frozen2
                             && m_gamePlay.ItemPool[(temX + j) % 9, (temY + k) % 9] != null
                            && !UseredTarget.Contains(temIndex))
                        {
                            UseredTarget.Add(temIndex);
                            return temIndex;
                        }
                        else if (tempVect == Vector2.one * 100 && m_gamePlay.FloorPool[(temX + j) % 9, (temY + k) % 9].SquareState == M_SquareState.Frozen1
                            && m_gamePlay.ItemPool[(temX + j) % 9, (temY + k) % 9] != null
                            && !UseredTarget.Contains(temIndex))
                        {
                            tempVect = temIndex;
                        }
                    }
                }
                if (tempVect != Vector2.one * 100)
                {
                    UseredTarget.Add(tempVect);
                    return tempVect;
                }
            }
            else if (levelManager.isMod_Collect)
            {
                
                // Collect mode: collection 1 by default, or 2 or 3 when FindLeakCollection returns
                // that number. The first item of that colour not yet targeted is returned.
                M_ItemColor temColor = (M_ItemColor)levelManager.m_Collection1;

                switch (levelManager.m_UIHeadManager.FindLeakCollection())
                {
                    case 2:
                        temColor = (M_ItemColor)levelManager.m_Collection2; break;
                    case 3:
                        temColor = (M_ItemColor)levelManager.m_Collection3; break;
                    default:break;
                }

                for (int j = 0; j < 9; j++)
                {
                    for (int k = 0; k < 9; k++)
                    {
                        Vector2 temIndex = new Vector2((temX + j) % 9, (temY + k) % 9);
                        if (m_gamePlay.ItemPool[(temX + j) % 9, (temY + k) % 9] != null
                            && m_gamePlay.ItemPool[(temX + j) % 9, (temY + k) % 9].GetComponent<ItemManager>().m_Color == temColor
                            && !UseredTarget.Contains(temIndex))
                        {
                            UseredTarget.Add(temIndex);
                            return temIndex;

                        }
                    }
                }
            }
            else
            {
                // Default goals in priority order: Lock1, Block1, Block2, Block3, SantaGift, then
                // Book1 to Book3 floors, each needing an item on the cell. Each check is nested
                // under the unset test of every higher goal. Once a goal is found, lower goals are
                // no longer recorded, while higher ones are still checked.
                Vector2 temVectLock1 = M_Functions.Pos_Unavailable;
                Vector2 temVectBlock1 = M_Functions.Pos_Unavailable;
                Vector2 temVectBlock2 = M_Functions.Pos_Unavailable;
                Vector2 temVectBlock3 = M_Functions.Pos_Unavailable;
                Vector2 temVectSanta = M_Functions.Pos_Unavailable;
                Vector2 temVectBook = M_Functions.Pos_Unavailable;

                for (int j = 0; j < 9; j++)
                {
                    for (int k = 0; k < 9; k++)
                    {
                        Vector2 temIndex = new Vector2((temX + j) % 9, (temY + k) % 9);

                        if (temVectLock1 == M_Functions.Pos_Unavailable)
                        {
                            if (m_gamePlay.ItemPool[(temX + j) % 9, (temY + k) % 9] != null
                            && m_gamePlay.FloorPool[(temX + j) % 9, (temY + k) % 9].SquareState == M_SquareState.Lock1
                            && !UseredTarget.Contains(temIndex)
                            )
                            {
                                temVectLock1 = temIndex;
                            }
                            else if (temVectBlock1 == M_Functions.Pos_Unavailable)
                            {
                                if (m_gamePlay.ItemPool[(temX + j) % 9, (temY + k) % 9] != null
                                    && m_gamePlay.FloorPool[(temX + j) % 9, (temY + k) % 9].SquareState == M_SquareState.Block1
                                && !UseredTarget.Contains(temIndex)
                                 )
                                {
                                    temVectBlock1 = temIndex;
                                }
                                else if (temVectBlock2 == M_Functions.Pos_Unavailable)
                                {
                                    if (m_gamePlay.ItemPool[(temX + j) % 9, (temY + k) % 9] != null
                                        && m_gamePlay.FloorPool[(temX + j) % 9, (temY + k) % 9].SquareState == M_SquareState.Block2
                                        && !UseredTarget.Contains(temIndex))
                                    {
                                        temVectBlock2 = temIndex;
                                    }
                                    else if (temVectBlock3 == M_Functions.Pos_Unavailable)
                                    {
                                        if (m_gamePlay.ItemPool[(temX + j) % 9, (temY + k) % 9] != null
                                            && m_gamePlay.FloorPool[(temX + j) % 9, (temY + k) % 9].SquareState == M_SquareState.Block3
                                            && !UseredTarget.Contains(temIndex)
                                             )
                                        {
                                            temVectBlock3 = temIndex;
                                        }
                                        else if (temVectSanta == M_Functions.Pos_Unavailable)
                                        {
                                            if (m_gamePlay.FloorPool[(temX + j) % 9, (temY + k) % 9].SquareState == M_SquareState.SantaGift
                                            && m_gamePlay.ItemPool[(temX + j) % 9, (temY + k) % 9] != null
                                            && !UseredTarget.Contains(temIndex))
                                            {
                                                temVectSanta = temIndex;
                                            }
                                            else if (temVectBook == M_Functions.Pos_Unavailable)
                                            {
                                                if (m_gamePlay.FloorPool[(temX + j) % 9, (temY + k) % 9].SquareState == M_SquareState.Book1
                                                    || m_gamePlay.FloorPool[(temX + j) % 9, (temY + k) % 9].SquareState == M_SquareState.Book2
                                                    || m_gamePlay.FloorPool[(temX + j) % 9, (temY + k) % 9].SquareState == M_SquareState.Book3)
                                                {
                                                    if (m_gamePlay.ItemPool[(temX + j) % 9, (temY + k) % 9] != null
                                                        && !UseredTarget.Contains(temIndex)
                                                        )
                                                    {
                                                        temVectBook = temIndex;
                                                    }
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The highest-priority goal found is returned and remembered.
                if (temVectLock1 != M_Functions.Pos_Unavailable)
                {

                    UseredTarget.Add(temVectLock1);
                    return temVectLock1;
                }
                else if (temVectBlock1 != M_Functions.Pos_Unavailable)
                {
                    UseredTarget.Add(temVectBlock1);
                    return temVectBlock1;
                }
                else if (temVectBlock2 != M_Functions.Pos_Unavailable)
                {
                    UseredTarget.Add(temVectBlock2);
                    return temVectBlock2;
                }
                else if (temVectBlock3 != M_Functions.Pos_Unavailable)
                {
                    UseredTarget.Add(temVectBlock3);
                    return temVectBlock3;
                }
                else if (temVectSanta != M_Functions.Pos_Unavailable)
                {
                    UseredTarget.Add(temVectSanta);
                    return temVectSanta;
                }
                else if (temVectBook != M_Functions.Pos_Unavailable)
                {
                    UseredTarget.Add(temVectBook);
                    return temVectBook;
                }
            }
        }

        //查找空白收集目标及关卡目标
        int i = M_Functions.RandomInt(9);
        // Random pick: the cell must hold an item, must not be in the current match or explosion
        // lists, and must not hold a Specail item.
        int k1 = M_Functions.RandomInt(9);
        if (ItemPool[i, k1] != null
            && !m_wholeMarch.Contains(new Vector2(i, k1))
            && !m_MultyExplosionMarch.Contains(new Vector2(i, k1)) && (ItemPool[i, k1].GetComponent<ItemManager>().ItemType != M_ItemType.Specail))
        {

            // While n is 5 or less, a candidate that fails the filters below leads to another
            // random pick through a recursive call with n + 1.
            if (n <= 5)
            {
                // Bless picks also need a Normal item in one of the three collection colours, on a
                // floor other than Lock1.
                if (isBless ? (ItemPool[i, k1].GetComponent<ItemManager>().ItemType == M_ItemType.Normal
                 && (ItemPool[i, k1].GetComponent<ItemManager>().m_Color == (M_ItemColor)levelManager.m_Collection1
                 || ItemPool[i, k1].GetComponent<ItemManager>().m_Color == (M_ItemColor)levelManager.m_Collection2
                 || ItemPool[i, k1].GetComponent<ItemManager>().m_Color == (M_ItemColor)levelManager.m_Collection3))
              && !(m_gamePlay.FloorPool[i, k1].SquareState == M_SquareState.Lock1)
                  : true)
                {
                    // Dragons are only taken when their floor is Lock1.
                    if (ItemPool[i, k1].GetComponent<ItemManager>().ItemType != M_ItemType.Dragon || m_gamePlay.FloorPool[i, k1].SquareState == M_SquareState.Lock1)
                    {
                        if (!UseredTarget.Contains(new Vector2(i, k1)))
                        {
                            // The pick also joins m_wholeMarch, so later explosions in
                            // checkMultyExplosion skip it.
                            m_wholeMarch.Add(new Vector2(i, k1));
                            UseredTarget.Add(new Vector2(i, k1));
                            return new Vector2(i, k1);
                        }
                    }
                }

                n += 1;
                return FindSquareMarchTarget(n, isBless);
            }

            // From n = 6, with a random cell that passes the basic test, the whole board is
            // scanned from that cell with wrap-around, the first index changing fastest.
            int i0 = i, k0 = k1;
            for (int j = 0; j < 9; j++)
            {
                for (int k = 0; k < 9; k++)
                {
                    i = (i0 + k) % 9;
                    k1 = (k0 + j) % 9;

                    if (ItemPool[i, k1] != null
                        && !m_wholeMarch.Contains(new Vector2(i, k1))
                        && !m_MultyExplosionMarch.Contains(new Vector2(i, k1)) && (ItemPool[i, k1].GetComponent<ItemManager>().ItemType != M_ItemType.Specail))
                    {
                        if (isBless ? (ItemPool[i, k1].GetComponent<ItemManager>().ItemType == M_ItemType.Normal
                          && (ItemPool[i, k1].GetComponent<ItemManager>().m_Color == (M_ItemColor)levelManager.m_Collection1
                          || ItemPool[i, k1].GetComponent<ItemManager>().m_Color == (M_ItemColor)levelManager.m_Collection2
                          || ItemPool[i, k1].GetComponent<ItemManager>().m_Color == (M_ItemColor)levelManager.m_Collection3))
                      && !(m_gamePlay.FloorPool[i, k1].SquareState == M_SquareState.Lock1)
                          : true)
                        {
                            if (ItemPool[i, k1].GetComponent<ItemManager>().ItemType != M_ItemType.Dragon || m_gamePlay.FloorPool[i, k1].SquareState == M_SquareState.Lock1)
                                if (!UseredTarget.Contains(new Vector2(i, k1)))
                                {
                                    m_wholeMarch.Add(new Vector2(i, k1));
                                    UseredTarget.Add(new Vector2(i, k1));
                                    return new Vector2(i, k1);
                                }
                        }
                    }
                }
            }

            // No candidate anywhere: NoMoreTarget is raised and the marker is returned.
            levelManager.NoMoreTarget = true;
            return Vector2.one * 10000;

        }
        else
        {
            // A random cell that fails the basic test also counts as an attempt. Once n would
            // exceed 5 this way, the search ends with the marker and without a board scan.
            n += 1;
            if (n > 5)
            {
                levelManager.NoMoreTarget = true;
                return Vector2.one * 10000;
            }
            return FindSquareMarchTarget(n, isBless);
        }





    }


    /// <summary>
    /// 查找颜色点
    /// 使用小黑龙
    /// 使用特殊
    /// </summary>
    public Vector2 FindColorTarget(M_ItemColor m_color, System.Collections.ArrayList m_Poss, bool isPC)
    {
        // Overload with StartPos at the origin; StartPos only matters in SantaGift mode.
        return FindColorTarget(m_color, m_Poss, Vector2.zero, isPC);
    }

    /// <summary>
    /// Returns the first cell, from a random start with wrap-around, that holds a Normal item not
    /// in m_Poss whose colour is neither m_color nor any collection colour. SantaGift mode also
    /// needs checkDistanceByIndex from StartPos above 2, a movable floor and a non-Bless colour,
    /// and isPC needs a movable floor. Picks are not recorded, so m_Poss is the only way to exclude
    /// cells.
    /// </summary>
    public Vector2 FindColorTarget(M_ItemColor m_color, System.Collections.ArrayList m_Poss, Vector2 StartPos, bool isPC)
    {
        int temX = M_Functions.RandomInt(9);
        int temY = M_Functions.RandomInt(9);

        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                GameObject temGo = ItemPool[(temX + i) % 9, (temY + j) % 9];
                if (temGo != null && temGo.GetComponent<ItemManager>().m_Color != (M_ItemColor)levelManager.m_Collection1 &&
                    temGo.GetComponent<ItemManager>().m_Color != (M_ItemColor)levelManager.m_Collection2 &&
                    temGo.GetComponent<ItemManager>().m_Color != (M_ItemColor)levelManager.m_Collection3 &&
                    temGo.GetComponent<ItemManager>().m_Color != m_color && (temGo.GetComponent<ItemManager>().ItemType == M_ItemType.Normal)
                    && (levelManager.isMod_SantaGift
                    ? MapManager.Instance.checkDistanceByIndex(StartPos, new Vector2((temX + i) % 9, (temY + j) % 9)) > 2
                      && m_gamePlay.FloorPool[(temX + i) % 9, (temY + j) % 9].CanMove
                      && temGo.GetComponent<ItemManager>().m_Color != M_ItemColor.Color_Bless
                    : true)
                )
                {
                    if ((isPC
                        ? m_gamePlay.FloorPool[(temX + i) % 9, (temY + j) % 9].CanMove
                        : true)
                        && !m_Poss.Contains(new Vector2((temX + i) % 9, (temY + j) % 9))
                        )
                    {
                        return new Vector2((temX + i) % 9, (temY + j) % 9);
                    }
                }
            }
        }
        // No cell fitted the rules.
        return M_Functions.Pos_Unavailable;
    }
    #endregion

    /// <summary>
    /// Rebuilds the pool of Normal items on movable floor, leaving out the Color_specail_Scoreched
    /// colour.
    /// </summary>
    public void refreshNormalItemList()
    {
        m_NormalItemList.Clear();
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                GameObject tempGo = ItemPool[i, j];

                if (tempGo != null && tempGo.GetComponent<ItemManager>().ItemType == M_ItemType.Normal && m_gamePlay.FloorPool[i, j].CanMove && tempGo.GetComponent<ItemManager>().m_Color != M_ItemColor.Color_specail_Scoreched)
                {
                    m_NormalItemList.Add(new Vector2(i, j));
                }
            }
        }
    }


    /// <summary>
    /// Overload that does not avoid the boss.
    /// </summary>
    public Vector2 FindANormalItem()
    {
        return FindANormalItem(false);
    }

    /// <summary>
    /// Takes a random cell from the pool and removes it, so repeated calls return distinct cells
    /// until the pool is rebuilt. With FindPreItemPos set, a pick next to the boss stays in the
    /// pool, and the call returns Pos_Unavailable without retrying.
    /// </summary>
    public Vector2 FindANormalItem(bool FindPreItemPos)
    {

        if (m_NormalItemList.Count > 0)
        {
            Vector2 ve = m_NormalItemList[M_Functions.RandomInt(m_NormalItemList.Count)];
            GameObject temGo = ItemPool[Mathf.RoundToInt(ve.x), Mathf.RoundToInt(ve.y)];
            if ((FindPreItemPos && isBossPos(ve)))
            {
            }
            else
            {
                m_NormalItemList.Remove(ve);
                return ve;
            }
        }


        return M_Functions.Pos_Unavailable;
    }

    /// <summary>
    /// Rebuilds the bless pool: Normal items in one of the three collection colours, on floors
    /// other than Lock1.
    /// </summary>
    public void RefreshBlessTargetList()
    {
        m_BlessTargetList.Clear();

        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                GameObject tempGo = ItemPool[i, j];

                if (tempGo != null && tempGo.GetComponent<ItemManager>().ItemType == M_ItemType.Normal)
                {
                    if (tempGo.GetComponent<ItemManager>().m_Color == (M_ItemColor)levelManager.m_Collection1
                     || tempGo.GetComponent<ItemManager>().m_Color == (M_ItemColor)levelManager.m_Collection2
                     || tempGo.GetComponent<ItemManager>().m_Color == (M_ItemColor)levelManager.m_Collection3)
                    {
                        if (m_gamePlay.FloorPool[i, j].SquareState != M_SquareState.Lock1)
                        {
                            m_BlessTargetList.Add(new Vector2(i, j));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Random pick, removed from the pool; Pos_Unavailable when the pool is empty.
    /// </summary>
    public Vector2 FindABlessTargetPos()
    {

        if (m_BlessTargetList.Count > 0)
        {
            Vector2 ve = m_BlessTargetList[M_Functions.RandomInt(m_BlessTargetList.Count)];
            GameObject temGo = ItemPool[Mathf.RoundToInt(ve.x), Mathf.RoundToInt(ve.y)];

            m_BlessTargetList.Remove(ve);
            return ve;
        }
        return M_Functions.Pos_Unavailable;
    }

    /// <summary>
    /// True only in boss mode, when checkNearbyDistanceByIndex from the boss centre is at most 1.
    /// </summary>
    private bool isBossPos(Vector2 m_pos)
    {
        if (!levelManager.isModBoss)
            return false;

        if (MapManager.Instance.checkNearbyDistanceByIndex(m_pos, m_gamePlay.m_BossCenter) > 1)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Tells whether any move can still make a match, working on a grid of item codes where 0 means
    /// no usable item. For each movable cell and candidate code k, it asks whether three cells of
    /// code k lie within two steps along the lines through the cell, and whether one next to the
    /// cell can move in. Failing that, it accepts a special item with a movable coded neighbour, or
    /// two close entries of m_CurrentMultyItems.
    /// </summary>
    public bool IfHasMarch(int[,] ItemIndex, System.Collections.ArrayList m_CurrentMultyItems, System.Collections.ArrayList m_FiveMarchPoses)
    {

        SquareManager[,] tempFloor = m_gamePlay.FloorPool;
        // tempArray1 holds the floor squares of the matching neighbours and tempArray2 holds their
        // cells, in the same order.
        System.Collections.ArrayList tempArray1 = new System.Collections.ArrayList(3 * 9 * 9);
        System.Collections.ArrayList tempArray2 = new System.Collections.ArrayList(3 * 9 * 9);

        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                // Cells with code 0 or on immovable floor are never the destination of a move.
                if (ItemIndex[i, j] == 0 || (!tempFloor[i, j].CanMove))
                    continue;

                // Candidate codes are 1 to 7 and 41 to 43: when k reaches 8 it jumps to 41.
                for (int k = 1; k < 44; k++)
                {
                    if (k == 8)
                        k = 41;
                    tempArray1.Clear();
                    tempArray2.Clear();
                    int rowCount = 0;
                    int colCount = 0;
                    // Each arm collects up to two consecutive cells of code k and stops at the
                    // first other code or at the edge. rowCount counts cells along the first index
                    // (i ± 1, i ± 2), and colCount counts them along the second.
                    for (int _i = 1; _i < 3; _i++)
                    {
                        int p1 = i + _i;
                        if (p1 >= 0 && p1 < 9 && ItemIndex[p1, j] != 0
                          && ItemIndex[p1, j] == k)
                        {
                            tempArray1.Add(tempFloor[p1, j]);
                            tempArray2.Add(new Vector2(p1, j));
                            rowCount++;
                        }
                        else
                        {
                            break;
                        }
                    }
                    for (int _i = 1; _i < 3; _i++)
                    {
                        int p1 = i - _i;
                        if (p1 >= 0 && p1 < 9 && ItemIndex[p1, j] != 0
                          && ItemIndex[p1, j] == k)
                        {
                            tempArray1.Add(tempFloor[p1, j]);
                            tempArray2.Add(new Vector2(p1, j));
                            rowCount++;
                        }
                        else
                        {
                            break;
                        }
                    }
                    for (int _i = 1; _i < 3; _i++)
                    {
                        int p1 = j + _i;
                        if (p1 >= 0 && p1 < 9 && ItemIndex[i, p1] != 0
                          && ItemIndex[i, p1] == k)
                        {
                            tempArray1.Add(tempFloor[i, p1]);
                            tempArray2.Add(new Vector2(i, p1));
                            colCount++;
                        }
                        else
                        {
                            break;
                        }
                    }
                    for (int _i = 1; _i < 3; _i++)
                    {
                        int p1 = j - _i;
                        if (p1 >= 0 && p1 < 9 && ItemIndex[i, p1] != 0
                          && ItemIndex[i, p1] == k)
                        {
                            tempArray1.Add(tempFloor[i, p1]);
                            tempArray2.Add(new Vector2(i, p1));
                            colCount++;
                        }
                        else
                        {
                            break;
                        }
                    }

                    // At least three neighbours of code k are needed before a move is looked for.
                    if (tempArray1.Count >= 3)
                    {
                        System.Collections.ArrayList noMoveTempArray = new System.Collections.ArrayList();
                        System.Collections.ArrayList moveableArray = new System.Collections.ArrayList();


                        // Only neighbours at distance 1 from (i, j), as reported by
                        // checkDistanceByIndex, can be the piece moved in. They are split by
                        // whether their floor can move.
                        for (int a = 0; a < tempArray2.Count; a++)
                        {
                            Vector2 a_pos = (Vector2)tempArray2[a];
                            if (MapManager.Instance.checkDistanceByIndex(a_pos, new Vector2(i, j)) == 1)
                            {
                                if (tempFloor[(int)a_pos.x, (int)a_pos.y].CanMove)
                                {
                                    moveableArray.Add(tempArray2[a]);
                                }
                                else
                                {
                                    noMoveTempArray.Add(tempArray2[a]);
                                }


                            }
                        }
                        // No movable direct neighbour, so this code cannot fill the cell.
                        if (moveableArray.Count < 1)
                        {
                            continue;
                        }

                        // All direct neighbours can move. When both counts are even, the last
                        // collected neighbour is dropped before the count test; rowCount 2 and
                        // colCount 2 give four cells, which become three, and the answer is true.
                        if (noMoveTempArray.Count < 1)
                        {
                            if (rowCount % 2 == 0 && colCount % 2 == 0)
                            {
                                tempArray1.RemoveAt(tempArray1.Count - 1);
                            }
                            if (tempArray1.Count > 2)
                            {

                                return true;
                            }
                        }
                        else
                        {
                            // Some direct neighbour is stuck. Each movable neighbour is tried as
                            // the piece moved into (i, j): the counts are adjusted for the line it
                            // leaves and the line it joins, thisArray lists the cells that no
                            // longer count, and the best try is kept by score.
                            System.Collections.ArrayList m_FourStyle = new System.Collections.ArrayList();
                            int m_FourStyleMarkCount = 0;
                            System.Collections.ArrayList m_TempMarch = new System.Collections.ArrayList();
                            // Original counts, restored before every try.
                            int cellRowCount = rowCount, cellColCount = colCount;



                            for (int n = 0; n < moveableArray.Count; n++)
                            {
                                System.Collections.ArrayList thisArray = new System.Collections.ArrayList();
                                rowCount = cellRowCount;
                                colCount = cellColCount;


                                //可以多出一组，则优先处理
                                int n_FourStyle = 0;
                                Vector2 curPos = (Vector2)moveableArray[n];

                                Vector2 tempVect = Vector2.one * 100;

                                // Same first index as (i, j): the neighbour lies on the
                                // second-index arm. The cell beyond it, (i, 2*curPos.y - j), is
                                // dropped if present. When two cells still remain on that axis,
                                // the mirror cell (i, 2*j - curPos.y) is dropped too; (i, j) = (4,
                                // 4) with curPos = (4, 5) gives (4, 6) and (4, 3).
                                if (curPos.x == i)
                                {//Column
                                    rowCount += 1;
                                    if (tempArray2.Contains(new Vector2(i, 2 * curPos.y - j)))
                                    {
                                        thisArray.Add(new Vector2(i, 2 * curPos.y - j));
                                        colCount = colCount - 1;
                                    }
                                    if (colCount == 2)
                                    {
                                        thisArray.Add(new Vector2(i, 2 * j - curPos.y));
                                    }
                                }
                                else
                                {
                                    // Otherwise the neighbour lies on the first-index arm, and the
                                    // same adjustment is made with the axes swapped.
                                    colCount += 1;
                                    if (tempArray2.Contains(new Vector2(2 * curPos.x - i, j)))
                                    {
                                        thisArray.Add(new Vector2(2 * curPos.x - i, j));
                                        rowCount = rowCount - 1;
                                    }
                                    if (rowCount == 2)
                                    {
                                        thisArray.Add(new Vector2(2 * i - curPos.x, j));
                                    }
                                }



                                // Score: a longer axis of 5 wins at once. Otherwise 3 when both
                                // axes exceed 2, 2 for a longer axis of 4, and 1 for a longer axis
                                // of 3. Only a strictly better score replaces the kept try.
                                int nMaxStyle = rowCount;
                                int nMinStyle = colCount;
                                if (nMaxStyle < nMinStyle)
                                {
                                    nMaxStyle = colCount;
                                    nMinStyle = rowCount;
                                }

                                if (nMaxStyle == 5)
                                {
                                    m_FourStyleMarkCount = 4;
                                    m_TempMarch.Clear();
                                    m_TempMarch = thisArray;
                                    break;
                                }
                                else
                                {
                                    if (nMinStyle > 2)
                                    { n_FourStyle = 3; }
                                    else if (nMaxStyle == 4)
                                    { n_FourStyle = 2; }
                                    else if (nMaxStyle == 3)
                                    { n_FourStyle = 1; }

                                    if (n_FourStyle > m_FourStyleMarkCount)
                                    {
                                        m_FourStyleMarkCount = n_FourStyle;
                                        m_TempMarch.Clear();
                                        m_TempMarch = thisArray;
                                    }
                                }
                            }

                            //现将能多的处理掉
                            if (m_FourStyleMarkCount > 0)
                            {
                                // The cells of the best try are removed by their floor square; if
                                // three or more remain, a match is possible.
                                for (int n = 0; n < m_TempMarch.Count; n++)
                                {
                                    Vector2 ve = (Vector2)m_TempMarch[n];
                                    tempArray1.Remove(tempFloor[Mathf.RoundToInt(ve.x), Mathf.RoundToInt(ve.y)]);
                                }

                                if (tempArray1.Count > 2)
                                {
                                    return true;
                                }
                            }
                            else
                                continue;
                        }

                    }
                }
            }
        }

        // Fallbacks, reached when no coded match was found and the last candidate left fewer than
        // three cells.
        if (tempArray1.Count < 3)
        {
            // A special item with a direct neighbour whose code is 1 to 7, on movable floor,
            // counts as a move.
            if (m_FiveMarchPoses.Count > 0)
            {
                for (int i = 0, j = m_FiveMarchPoses.Count; i < j; i++)
                {
                    int i_x = Mathf.RoundToInt(((Vector2)m_FiveMarchPoses[i]).x);
                    int i_y = Mathf.RoundToInt(((Vector2)m_FiveMarchPoses[i]).y);
                    if (i_x + 1 < 9)
                    {
                        if (ItemIndex[i_x + 1, i_y] > 0 && ItemIndex[i_x + 1, i_y] < 8
                             && tempFloor[i_x + 1, i_y].CanMove)
                        { return true; }
                    }
                    if (i_x - 1 >= 0)
                    {
                        if (ItemIndex[i_x - 1, i_y] > 0 && ItemIndex[i_x - 1, i_y] < 8
                             && tempFloor[i_x - 1, i_y].CanMove)
                        { return true; }
                    }
                    if (i_y - 1 >= 0)
                    {
                        if (ItemIndex[i_x, i_y - 1] > 0 && ItemIndex[i_x, i_y - 1] < 8
                             && tempFloor[i_x, i_y - 1].CanMove)
                        { return true; }
                    }
                    if (i_y + 1 < 9)
                    {
                        if (ItemIndex[i_x, i_y + 1] > 0 && ItemIndex[i_x, i_y + 1] < 8
    && tempFloor[i_x, i_y + 1].CanMove)
                        { return true; }
                    }
                }
            }
            // Two entries of m_CurrentMultyItems closer than 2 count as a move. Entries are
            // removed from the front of the caller's list while searching, so this call shortens
            // that list.
            if (m_CurrentMultyItems.Count > 1)
            {
                while (m_CurrentMultyItems.Count > 1)
                {
                    for (int i = 1, j = m_CurrentMultyItems.Count; i < j; i++)
                    {
                        if (MapManager.Instance.checkDistanceByIndex((Vector2)m_CurrentMultyItems[0], (Vector2)m_CurrentMultyItems[i]) < 2)
                        {
                            return true;
                        }
                    }
                    m_CurrentMultyItems.RemoveAt(0);
                }
            }

        }

        return false;
    }

    /// <summary>
    /// Searches the live grid for a move and returns the items involved. A colour match gives three
    /// or more GameObjects; an item of the m_MultyItems[1] colour paired with a neighbour gives
    /// two; two neighbouring special items give two. Returns an empty list when nothing is found.
    /// Neighbour counting and scoring follow IfHasMarch, with colours taken from
    /// levelManager.m_Items.
    /// </summary>
    public System.Collections.ArrayList findNextMove()
    {
        GameObject[] m_items = levelManager.m_Items;
        GameObject[,] ItemIndex = m_gamePlay.ItemPool;
        SquareManager[,] tempFloor = m_gamePlay.FloorPool;

        GameObject[] m_MultyItems = m_gamePlay.m_MultyItems;
        System.Collections.ArrayList tempArray1 = new System.Collections.ArrayList();
        System.Collections.ArrayList tempArray2 = new System.Collections.ArrayList();
        System.Collections.ArrayList m_FiveMarchPoses = new System.Collections.ArrayList();
        int m_tempX = 0;
        int m_tempY = 0;

        // Random start offsets, with both loops wrapping by subtracting 9, so every cell is
        // visited once from a random place. ItemIndex is indexed [m_tempY, m_tempX], so m_tempY is
        // the first grid index.
        int m_NumberY = M_Functions.RandomInt(9);
        int m_NumberX = M_Functions.RandomInt(9);


        Vector2 m_DoubleDragonPoint = Vector2.one * 100;
        System.Collections.Generic.List<Vector2> doubleDragons = new System.Collections.Generic.List<Vector2>();

        // Items of this colour are handled apart from the others: they are collected in
        // doubleDragons and skip the colour loop.
        M_ItemColor m_MultyColor = m_MultyItems[1].GetComponent<ItemManager>().m_Color;

        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                m_tempX = ((m_NumberX + i) < 9 ? (m_NumberX + i) : (m_NumberX + i) - 9);
                m_tempY = ((m_NumberY + j) < 9 ? (m_NumberY + j) : (m_NumberY + j) - 9);
                if (ItemIndex[m_tempY, m_tempX] != null && tempFloor[m_tempY, m_tempX].CanMove)
                {
                    M_ItemType tempItemType = ItemIndex[m_tempY, m_tempX].GetComponent<ItemManager>().ItemType;

                    // Cross, four and five items are noted for the fallback that pairs two
                    // specials.
                    if (tempItemType == M_ItemType.CrossMarch
                        ||
                        tempItemType == M_ItemType.FourMarch_Column ||
                        tempItemType == M_ItemType.FourMarch_Row ||
                        tempItemType == M_ItemType.FiveMarch)
                    {
                        m_FiveMarchPoses.Add(new Vector2(m_tempY, m_tempX));
                    }

                    // Each colour from levelManager.m_Items is tried in turn as the colour that
                    // would fill the current cell.
                    for (int k = 0; k < m_items.Length; k++)
                    {
                        tempArray1.Clear();
                        tempArray2.Clear();

                        M_ItemColor tempColor = m_items[k].GetComponent<ItemManager>().m_Color;


                        if (ItemIndex[m_tempY, m_tempX].GetComponent<ItemManager>().m_Color == m_MultyColor)
                        {
                            doubleDragons.Add(new Vector2(m_tempY, m_tempX));
                            break;
                        }

                        int rowCount = 0;
                        int colCount = 0;

                        // Arms of up to two cells along the first index (rowCount) and the second
                        // index (colCount), stopping at an empty cell, another colour or the edge.
                        for (int _i = 1; _i < 3; _i++)
                        {
                            int p1 = m_tempY + _i;
                            if (p1 >= 0 && p1 < 9 &&
                                ItemIndex[p1, m_tempX] != null &&
                                ItemIndex[p1, m_tempX].GetComponent<ItemManager>().m_Color == tempColor
                                )
                            {
                                tempArray1.Add(ItemIndex[p1, m_tempX]);
                                tempArray2.Add(new Vector2(p1, m_tempX));
                                rowCount += 1;
                            }
                            else
                            {
                                break;
                            }
                        }
                        for (int _i = 1; _i < 3; _i++)
                        {
                            int p1 = m_tempY - _i;
                            if (p1 >= 0 && p1 < 9 &&
                                ItemIndex[p1, m_tempX] != null &&
                                ItemIndex[p1, m_tempX].GetComponent<ItemManager>().m_Color == tempColor
                                )
                            {
                                tempArray1.Add(ItemIndex[p1, m_tempX]);
                                tempArray2.Add(new Vector2(p1, m_tempX));
                                rowCount += 1;
                            }
                            else
                            {
                                break;
                            }
                        }
                        for (int _i = 1; _i < 3; _i++)
                        {
                            int p1 = m_tempX + _i;
                            if (p1 >= 0 && p1 < 9 &&
                                ItemIndex[m_tempY, p1] != null &&
                                ItemIndex[m_tempY, p1].GetComponent<ItemManager>().m_Color == tempColor
                                )
                            {
                                tempArray1.Add(ItemIndex[m_tempY, p1]);
                                tempArray2.Add(new Vector2(m_tempY, p1));
                                colCount += 1;
                            }
                            else
                            {
                                break;
                            }
                        }
                        for (int _i = 1; _i < 3; _i++)
                        {
                            int p1 = m_tempX - _i;
                            if (p1 >= 0 && p1 < 9 &&
                                ItemIndex[m_tempY, p1] != null &&
                                ItemIndex[m_tempY, p1].GetComponent<ItemManager>().m_Color == tempColor
                                )
                            {
                                tempArray1.Add(ItemIndex[m_tempY, p1]);
                                tempArray2.Add(new Vector2(m_tempY, p1));
                                colCount += 1;
                            }
                            else
                            {
                                break;
                            }
                        }

                        if (tempArray1.Count >= 3)
                        {
                            System.Collections.ArrayList noMoveTempArray = new System.Collections.ArrayList();
                            System.Collections.ArrayList moveableArray = new System.Collections.ArrayList();


                            for (int a = 0; a < tempArray2.Count; a++)
                            {
                                Vector2 a_pos = (Vector2)tempArray2[a];
                                if (MapManager.Instance.checkDistanceByIndex(a_pos, new Vector2(m_tempY, m_tempX)) == 1)
                                {
                                    if (tempFloor[(int)a_pos.x, (int)a_pos.y].CanMove)
                                    {
                                        moveableArray.Add(tempArray2[a]);
                                    }
                                    else
                                    {
                                        noMoveTempArray.Add(tempArray2[a]);
                                    }


                                }
                            }
                            if (moveableArray.Count < 1)
                            {
                                continue;
                            }

                            // All direct neighbours can move: the same even-count rule as in
                            // IfHasMarch applies, and the remaining items are returned.
                            if (noMoveTempArray.Count < 1)
                            {
                                if (rowCount % 2 == 0 && colCount % 2 == 0)
                                {
                                    tempArray1.RemoveAt(tempArray1.Count - 1);
                                }
                                if (tempArray1.Count > 2)
                                {

                                    return tempArray1;
                                }
                            }
                            else
                            {
                                System.Collections.ArrayList m_FourStyle = new System.Collections.ArrayList();
                                int m_FourStyleMarkCount = 0;
                                System.Collections.ArrayList m_TempMarch = new System.Collections.ArrayList();



                                for (int n = 0; n < moveableArray.Count; n++)
                                {
                                    System.Collections.ArrayList thisArray = new System.Collections.ArrayList();


                                    //可以多出一组，则优先处理
                                    int n_FourStyle = 0;
                                    Vector2 curPos = (Vector2)moveableArray[n];

                                    Vector2 tempVect = Vector2.one * 100;

                                    // The copies swap names: temRowCount starts from colCount and
                                    // temColCount from rowCount.
                                    int temRowCount = colCount;
                                    int temColCount = rowCount;
                                    // The neighbour shares the first index, so it lies on the
                                    // second-index arm. The mirror cell across the centre is
                                    // dropped when the other axis has two cells. The nearer
                                    // first-index neighbour (+1 if present, else -1) is dropped
                                    // when this axis reaches two. The cell beyond the neighbour is
                                    // dropped and uncounted if present.
                                    if (curPos.x == m_tempY)
                                    {//Column
                                        temColCount += 1;
                                        if (temRowCount == 2)
                                        {
                                            thisArray.Add(new Vector2(m_tempY, 2 * m_tempX - curPos.y));
                                        }
                                        if (temColCount == 2)
                                        {
                                            if (tempArray2.Contains(new Vector2(m_tempY + 1, m_tempX)))
                                            {
                                                thisArray.Add(new Vector2(m_tempY + 1, m_tempX));
                                            }
                                            else
                                            {
                                                thisArray.Add(new Vector2(m_tempY - 1, m_tempX));
                                            }
                                        }
                                        if (tempArray2.Contains(new Vector2(m_tempY, 2f * curPos.y - m_tempX)))
                                        {
                                            thisArray.Add(new Vector2(m_tempY, 2f * curPos.y - m_tempX));
                                            temRowCount = temRowCount - 1;
                                        }
                                    }
                                    else
                                    {
                                        // The neighbour lies on the first-index arm, so the same
                                        // steps run with the axes swapped.
                                        temRowCount += 1;

                                        if (temColCount == 2)
                                        {
                                            thisArray.Add(new Vector2(2 * m_tempY - curPos.x, m_tempX));
                                        }
                                        if (temRowCount == 2)
                                        {
                                            if (tempArray2.Contains(new Vector2(m_tempY, m_tempX + 1)))
                                            {
                                                thisArray.Add(new Vector2(m_tempY, m_tempX + 1));
                                            }
                                            else
                                            {
                                                thisArray.Add(new Vector2(m_tempY, m_tempX - 1));
                                            }
                                        }
                                        if (tempArray2.Contains(new Vector2(2f * curPos.x - m_tempY, m_tempX)))
                                        {
                                            thisArray.Add(new Vector2(2 * curPos.x - m_tempY, m_tempX));
                                            temColCount -= 1;
                                        }
                                    }



                                    // Same scoring as in IfHasMarch.
                                    int nMaxStyle = temColCount;
                                    int nMinStyle = temRowCount;
                                    if (nMaxStyle < nMinStyle)
                                    {
                                        nMaxStyle = temRowCount;
                                        nMinStyle = temColCount;
                                    }

                                    if (nMaxStyle == 5)
                                    {
                                        m_FourStyleMarkCount = 4;
                                        m_TempMarch.Clear();
                                        m_TempMarch = thisArray;
                                        break;
                                    }
                                    else
                                    {
                                        if (nMinStyle > 2)
                                        { n_FourStyle = 3; }
                                        else if (nMaxStyle == 4)
                                        { n_FourStyle = 2; }
                                        else if (nMaxStyle == 3)
                                        { n_FourStyle = 1; }

                                        if (n_FourStyle > m_FourStyleMarkCount)
                                        {
                                            m_FourStyleMarkCount = n_FourStyle;
                                            m_TempMarch.Clear();
                                            m_TempMarch = thisArray;
                                        }
                                    }
                                }

                                //现将能多的处理掉
                                if (m_FourStyleMarkCount > 0)
                                {
                                    // The items of the best try are removed, and three or more
                                    // remaining items are returned.
                                    for (int n = 0; n < m_TempMarch.Count; n++)
                                    {
                                        Vector2 ve = (Vector2)m_TempMarch[n];
                                        tempArray1.Remove(ItemIndex[Mathf.RoundToInt(ve.x), Mathf.RoundToInt(ve.y)]);
                                    }

                                    if (tempArray1.Count > 2)
                                    {
                                        return tempArray1;
                                    }
                                }
                                else
                                    continue;
                            }

                        }
                    }
                }
            }
        }

        //Five to others
        if (tempArray1.Count < 3)
        {
            tempArray1.Clear();
            tempArray2.Clear();

            // Pairs each recorded item of the m_MultyItems[1] colour with its first neighbour,
            // checked at +x, -x, -y and +y, that is on movable floor with a type below FiveMarch.
            // The first item that has such a neighbour is returned together with it.
            for (int i = 0, j = doubleDragons.Count; i < j; i++)
            {
                int dragonX = Mathf.RoundToInt(doubleDragons[i].x);
                int dragonY = Mathf.RoundToInt(doubleDragons[i].y);

                tempArray1.Clear();
                tempArray1.Add(ItemIndex[dragonX, dragonY]);

                if (dragonX + 1 < 9
                    && ItemIndex[dragonX + 1, dragonY] != null
                    && tempFloor[dragonX + 1, dragonY].CanMove
                    && ItemIndex[dragonX + 1, dragonY].GetComponent<ItemManager>().ItemType < M_ItemType.FiveMarch
                    )
                {
                    tempArray1.Add(ItemIndex[dragonX + 1, dragonY]);
                }
                else if (dragonX - 1 >= 0
                    && ItemIndex[dragonX - 1, dragonY] != null
                    && tempFloor[dragonX - 1, dragonY].CanMove
                        && ItemIndex[dragonX - 1, dragonY].GetComponent<ItemManager>().ItemType < M_ItemType.FiveMarch
                    )
                {
                    tempArray1.Add(ItemIndex[dragonX - 1, dragonY]);
                }
                else if (dragonY - 1 >= 0
                    && ItemIndex[dragonX, dragonY - 1] != null
                    && tempFloor[dragonX, dragonY - 1].CanMove
                        && ItemIndex[dragonX, dragonY - 1].GetComponent<ItemManager>().ItemType < M_ItemType.FiveMarch
                    )
                {
                    tempArray1.Add(ItemIndex[dragonX, dragonY - 1]);
                }
                else if (dragonY + 1 < 9
                    && ItemIndex[dragonX, dragonY + 1] != null
                    && tempFloor[dragonX, dragonY + 1].CanMove
                        && ItemIndex[dragonX, dragonY + 1].GetComponent<ItemManager>().ItemType < M_ItemType.FiveMarch
                    )
                {
                    tempArray1.Add(ItemIndex[dragonX, dragonY + 1]);
                }

                if (tempArray1.Count == 2)
                {
                    return tempArray1;
                }
            }
        }

        // Two special items closer than 2, searched from the front of the list, are returned as a
        // pair.
        if (tempArray1.Count < 3 && m_FiveMarchPoses.Count > 1)
        {
            tempArray1.Clear();
            tempArray2.Clear();
            while (m_FiveMarchPoses.Count > 1)
            {
                for (int i = 1, j = m_FiveMarchPoses.Count; i < j; i++)
                {
                    if (MapManager.Instance.checkDistanceByIndex((Vector2)m_FiveMarchPoses[0], (Vector2)m_FiveMarchPoses[i]) < 2)
                    {
                        Vector2 firstPos = (Vector2)m_FiveMarchPoses[0];
                        Vector2 secondPos = (Vector2)m_FiveMarchPoses[i];
                        tempArray1.Add(ItemIndex[Mathf.RoundToInt(firstPos.x), Mathf.RoundToInt(firstPos.y)]);
                        tempArray1.Add(ItemIndex[Mathf.RoundToInt(secondPos.x), Mathf.RoundToInt(secondPos.y)]);
                        return tempArray1;
                    }
                }
                m_FiveMarchPoses.RemoveAt(0);
            }
        }


        // No move of any kind was found.
        return new System.Collections.ArrayList();
    }
}
