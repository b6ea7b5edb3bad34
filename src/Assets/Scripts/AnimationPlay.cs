/*
 * Forwards mouse presses and releases on an item's visual child to the gameplay controller,
 * passing the parent object and its local position. While a guide is running, clicks on items
 * outside the guide rectangle are ignored.
 */
using UnityEngine;

public class AnimationPlay : MonoBehaviour {
	
	// 动画
	private Transform m_tranform;

	// 普通动画物体的Transform
	private Transform m_NormalTransform;

	// 引用
	private LevelManager m_levelManager;
	
	// Use this for initialization
	void Start () {
		// The transform is cached here; both mouse handlers read the parent's board position
		// through it.
		m_tranform = transform;
		
		m_levelManager = LevelManager.Instance;
	}

	#region MouseAction
	
	private void OnMouseDown()
	{
		Vector2 curPos = (Vector2) m_tranform.parent.localPosition;

		// While guiding, the parent must lie inside the inclusive box from ActivePosMin_Guide to
		// ActivePosMax_Guide on both axes; any coordinate outside returns before the gameplay
		// call.
		if (m_levelManager.isGuiding) {
			if( curPos.x < m_levelManager.ActivePosMin_Guide.x ||
			   curPos.x > m_levelManager.ActivePosMax_Guide.x ||
			   curPos.y < m_levelManager.ActivePosMin_Guide.y ||
			   curPos.y > m_levelManager.ActivePosMax_Guide.y )
			{
				return;
			}
		}

		if (M_GamePlay.Instance.m_gameState == M_GameState.playing) {
			M_GamePlay.Instance.ClickItem (transform.parent.gameObject, transform.parent.localPosition);
		}
	}
	
	private void OnMouseUp()
	{
		Vector2 curPos = (Vector2) m_tranform.parent.localPosition;
		
		if (m_levelManager.isGuiding) {
			if( curPos.x < m_levelManager.ActivePosMin_Guide.x ||
			   curPos.x > m_levelManager.ActivePosMax_Guide.x ||
			   curPos.y < m_levelManager.ActivePosMin_Guide.y ||
			   curPos.y > m_levelManager.ActivePosMax_Guide.y )
			{
				return;
			}
		}
		// A release is forwarded in the playing or useTools state, while a press is forwarded only
		// in playing, so a release during tool use still reaches ClickUp.
		if (M_GamePlay.Instance.m_gameState == M_GameState.playing || M_GamePlay.Instance.m_gameState == M_GameState.useTools) {
			M_GamePlay.Instance.ClickUp (transform.parent.gameObject);
		}
	}

	#endregion
}
