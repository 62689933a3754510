/*
 * Holds two arrow GameObject references assigned from outside; adds no behaviour.
 */
using UnityEngine;

public class findObject_test : MonoBehaviour {
	public GameObject m_ArrowLeft;

	public GameObject m_ArrowRight;
}
