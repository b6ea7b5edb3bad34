/*
 * Wraps the PoolManager common group in a lazily created singleton that spawns and despawns effect
 * prefabs by PoolType. Each type's prefab loads from Resources at "Effects/" plus the enum name
 * and is registered once in m_PoolList. Awake preloads four types, and SpawnItem registers unknown
 * types on first use with one preloaded instance. Spawned items get per-type resets and are placed
 * at the given position and rotation, and DespawnItem stops their DOTween tweens before returning
 * them.
 */
using UnityEngine;

using DG.Tweening;

using System.Collections.Generic;

using Dorsalin;

public class PoolMaster : MonoBehaviour
{
    private static PoolMaster instance = null;

    /// <summary>
    /// 可以回收的 特效 的集合
    /// </summary>
    public Dictionary<string, Transform> m_PoolList = new Dictionary<string, Transform>();

    /// <summary>
    /// 返回 PoolMaster的静态对象
    /// </summary>
    /// <returns>The instance.</returns>
    public static PoolMaster GetInstance()
    {
        if (instance == null)
        {
            GameObject _obj = new GameObject("PoolMater");
            // HideAndDontSave keeps the host object out of the hierarchy and out of saved scenes,
            // and DontDestroyOnLoad keeps the pools alive across scene loads.
            _obj.hideFlags = HideFlags.HideAndDontSave;
            DontDestroyOnLoad(_obj);
            // AddComponent on an active object runs Awake immediately, so the preloading happens
            // before the first GetInstance call returns.
            instance = _obj.AddComponent<PoolMaster>();
        }
        return instance;
    }

    /// <summary>
    ///缓存池
    /// </summary>
    void Awake()
    {
        PreLoadPool(PoolType.ItemDeadEffect, 40);
        PreLoadPool(PoolType.FlyCookie, 40);
        PreLoadPool(PoolType.MultyExplosionEffect, 5);
        PreLoadPool(PoolType.Score_Show, 5);
    }

    /// <summary>
    /// 去寻找缓存池里面是否有预加载的数据
    /// </summary>
    /// <param name="m_type">M type.</param>
    /// <param name="count">Count.</param>
    void PreLoadPool(PoolType m_type, int count)
    {
        if (m_type == PoolType.None)
        {
            return;
        }

        string m_name = m_type.ToString();

        // A type already registered is not preloaded again, so repeated calls keep the first pool
        // and its count.
        if (m_PoolList.ContainsKey(m_name))
        {
            return;
        }

        Transform m_item = Resources.Load<Transform>("Effects/" + m_name);
        CreatePool(m_item, count);

        m_PoolList.Add(m_name, m_item);
    }

    /// <summary>
    /// 预加载对象的预设体
    /// </summary>
    /// <param name="newPrefab"></param>
    /// <param name="preloadCount"></param>
    void CreatePool(Transform newPrefab, int preloadCount = 1)
    {
        PrefabPool _PrefabPool = new PrefabPool();
        _PrefabPool.prefab = newPrefab;
        _PrefabPool.preloadAmount = preloadCount;
        // The preload is spread over preloadFrames frames, here a single frame with no delay.
        _PrefabPool.preloadTime = true;
        _PrefabPool.preloadFrames = 1;
        _PrefabPool.preloadDelay = 0;
        // With instance limits off, the pool grows past preloadAmount on demand; with culling off,
        // idle despawned instances are kept rather than destroyed.
        _PrefabPool.limitInstances = false;
        _PrefabPool.dontDestroyOnLoad = true;
        _PrefabPool.limitFIFO = true;
        _PrefabPool.cullDespawned = false;
        _PrefabPool.logMessages = false;
        PoolManager.groups.common.CreatePool(_PrefabPool);
    }

    /// <summary>
    /// 生成一个可回收的对象
    /// </summary>
    /// <returns>The item.</returns>
    /// <param name="m_type">M type.</param>
    /// <param name="pos">Position.</param>
    /// <param name="rotate">旋转</param>
    public Transform SpawnItem(PoolType m_type, Vector3 pos, Quaternion rotate)
    {
        if (m_type == PoolType.None)
        {
            return null;
        }

        Transform m_item = null;

        string m_name = m_type.ToString();

        if ( m_PoolList.ContainsKey(m_name) )
        {
            m_item = PoolManager.groups.common.Spawn(m_PoolList[m_name]);

            if (m_item != null)
            {
                switch (m_type)
                {
                    case PoolType.MultyExplosionEffect:
                        // A reused MultyExPlosionEffect has isReset cleared and is drawn at
                        // sorting order 150; assigning Vector2.one to the Vector3 scale sets it to
                        // (1,1,0).
                        m_item.GetComponent<MultyExPlosionEffect>().ResetPoolItem();
                        m_item.GetComponent<MeshRenderer>().sortingOrder = 150;
                        m_item.localScale = Vector2.one;
                        break;
                    case PoolType.Score_Show:
                        m_item.GetComponent<ScoreShowManager>().ShowScore();
                        break;
                }
                // Types whose enum value lies strictly between FlyCookie and NormalItemRemoveMask,
                // both ends excluded, are expected to carry an ItemManager, which gets its
                // normal-item state reset.
                if ( (int)m_type > (int)PoolType.FlyCookie && (int)m_type < (int)PoolType.NormalItemRemoveMask )
                {
                    //重置普通星星回收初始层级
                    m_item.GetComponent<ItemManager>().ResetNormalItem();
                }
            }
        }
        else
        {
            //没有数据的情况
            Transform newItem = Resources.Load<Transform>("Effects/" + m_name);
            // For a type that was not preloaded, the prefab is pooled with the default preload
            // count of 1; if the resource is missing, nothing is registered and null is returned.
            if (newItem != null)
            {
                CreatePool(newItem);
                m_PoolList.Add(m_name, newItem);
            }
            if (m_PoolList.ContainsKey(m_name))
            {
                m_item = PoolManager.groups.common.Spawn(m_PoolList[m_name]);
            }
            else
            {
                m_item = null;
            }
        }

        //设定道具的位置与旋转信息
        if (m_item != null)
        {
            m_item.position = pos;
            m_item.rotation = rotate;
        }

        return m_item;
    }

    /// <summary>
    /// 单个回收 GoldObject
    /// </summary>
    /// <param name="m_item"></param>
    public void DespawnItem(Transform m_item)
    {
        // Null or inactive items are ignored, so despawning the same item twice does nothing the
        // second time.
        if (m_item == null || !m_item.gameObject.activeInHierarchy) { return; }
        // Tweens on the transform are stopped first, so a running tween cannot move the item after
        // it is reused.
        m_item.DOKill();
        PoolManager.groups.common.Despawn(m_item);
    }

    /// <summary>
    /// 回收多个对象
    /// </summary>
    public void PoolClear()
    {
        // Despawns every active instance in the common group at once; the pools and the m_PoolList
        // entries stay registered.
        PoolManager.groups.common.DespawnAll();
    }

    /// <summary>
    /// 设定目标物体
    /// </summary>
    /// <param name="m_item"></param>
    /// <param name="target"></param>
    public void SetFollowTarget(Transform m_item, Transform target)
    {
        // A FollowTarget is added only when missing, so a reused item keeps one component and is
        // simply retargeted; the offset is measured from the item's current position, so place the
        // item before calling this.
        if (m_item.GetComponent<FollowTarget>() == null)
        {
            m_item.gameObject.AddComponent<FollowTarget>().SetTarget(target);
        }
        else
        {
            m_item.GetComponent<FollowTarget>().SetTarget(target);
        }
    }
}
