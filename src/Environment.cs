/*
 * Gives read-only access to an effect object and the activation height set for it in the
 * Inspector.
 */
using UnityEngine;

public class Environment : MonoBehaviour
{
    [Header("Effect")]
    [SerializeField]
    private float m_ActivationHeight;
    [SerializeField]
    private GameObject m_Effect;

    public float ActivationHeight { get { return this.m_ActivationHeight; } }
    public GameObject Effect { get { return this.m_Effect; } }
}
