/*
 * Holds sprite UV sets for correct and incorrect tiles, plus a column count.
 */
using UnityEngine;

public class HeadgearSetup : MonoBehaviour
{
    public SpriteUV[] m_correctUVs, m_incorrectUVs;
    public int m_numColumns;
}
