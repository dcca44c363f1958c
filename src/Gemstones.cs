/*
 * Runs the collection sequence for a group of gems that are children of this object, starting with
 * the clicked one.
 */
using UnityEngine;
using System.Collections;

public class Gemstones : MonoBehaviour {
    private GameObject[] gemstones;

    public IEnumerator GemsMove(GameObject m_Gem)
    {
        DinosaurAnimation._instance.DinosaurHappy();
        // Every child is frozen first (collider off, kinematic on) so none can be clicked again or
        // moved by physics during the sequence.
        gemstones = new GameObject[transform.childCount];
        for (int i = 0; i < gemstones.Length; i++)
        {
            gemstones[i] = transform.GetChild(i).gameObject;
            gemstones[i].collider2D.enabled = false;
            gemstones[i].rigidbody2D.isKinematic = true;
        }
        yield return new WaitForSeconds(0.2f);
        m_Gem.GetComponent<GemItem>().GemMove();
        yield return new WaitForSeconds(0.3f);

        // Remaining gems follow one by one. Example with four children: the clicked gem moves at
        // 0.2 s, and the others at 0.5, 0.8 and 1.1 s.
        for (int i = 0; i < gemstones.Length; i++)
        {
            if ((gemstones[i] != m_Gem))
            {
                gemstones[i].GetComponent<GemItem>().GemMove();
                yield return new WaitForSeconds(0.3f);
            }
        }
    }
}
