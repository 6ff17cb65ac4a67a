/*
 * Runs the headgear tile puzzle. Start marks a random subset of tiles correct, and flipping a tile
 * toggles it. Once all tiles are correct and none is flipping, completion fades the tiles out one
 * by one and then runs m_actionQueueOnComplete.
 */
using UnityEngine;
using System;
using System.Collections;

public class Headgear : Puzzle
{
    public ActionQueue m_actionQueueOnComplete;
    public HeadgearTile[] m_tiles;
    public AudioClip m_flipSound;
    public GameObject m_disappearEffect;
    public AudioClip[] m_disappearAudio;

    public void CheckComplete()
    {
        if (Array.TrueForAll(m_tiles, tile => tile.Correct && !tile.IsFlipping))
        {
            StartCoroutine(OnCompleted());
        }
    }

    protected override IEnumerator OnCompleted()
    {
        // The lockout is held through the whole fade sequence and released just before the action
        // queue starts.
        SkippableLockout.Add();
        yield return StartCoroutine(base.OnCompleted());
        yield return new WaitForSeconds(0.5f);
        foreach (HeadgearTile tile in m_tiles)
        {
            tile.GetComponent<Sprite>().FadeToSpriteUV(null, 0.1f);
            if (m_disappearEffect != null)
            {
                Instantiate(m_disappearEffect, tile.transform.position, Quaternion.identity);
            }
            AudioManager.PlaySFX(m_disappearAudio, true);
            yield return new WaitForSeconds(0.1f);
        }
        
        SkippableLockout.Subtract();
        m_actionQueueOnComplete.MakeCritical();
        m_actionQueueOnComplete.StartActionQueue();
    }

    protected void Start()
    {
        Active = true;
        // Each tile whose running sum reaches 1 is made correct, and the sum restarts from 0. So
        // one tile in ceil(1 / ratio) starts correct: with 0.4 the sums are 0.4, 0.8 and 1.2,
        // making every third tile correct. Across the 0.3 to 0.7 range this gives one tile in four
        // up to one in two.
        float ratioCorrect = UnityEngine.Random.Range(0.3f, 0.7f);
        float flipRemainder = 0f;
        HeadgearTile[] shuffledTiles = new HeadgearTile[m_tiles.Length];
        Array.Copy(m_tiles, shuffledTiles, m_tiles.Length);
        float[] order = new float[m_tiles.Length];
        for (int i = 0; i < order.Length; i++)
        {
            order[i] = UnityEngine.Random.value;
        }
        // Sorting the random keys reorders shuffledTiles along with them, which gives a random
        // order without touching m_tiles.
        Array.Sort(order, shuffledTiles);
        for (int i = 0; i < m_tiles.Length; i++)
        {
            HeadgearTile tile = shuffledTiles[i];
            flipRemainder += ratioCorrect;
            if (flipRemainder >= 1f)
            {
                tile.Correct = true;
                flipRemainder = 0f;
            }
            else
            {
                tile.Correct = false;
            }
        }
    }
}
