/*
 * An empty component with only a parameterless constructor; it holds no data or behaviour.
 */
using UnityEngine;

public class SkillBall : MonoBehaviour {

	public SkillBall()
	{}
}
