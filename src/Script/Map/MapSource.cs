/*
 * Unity component exposing sprite arrays and a loading canvas through a static Instance.
 */
using UnityEngine;

public class MapSource : MonoBehaviour {

    public Sprite[] m_collections = null;

    [HideInInspector]
    public Sprite[] HeadImgs = new Sprite[1000];

    public static MapSource Instance = null;


    public GameObject m_LoadingCanvas;


    private void Awake()
    {
        // Instance stays null until Awake runs, and a later awakened MapSource overwrites it.
        Instance = this;
    }

}
