/*
 * Runs a clamped balloon: a timer nudges it sideways every five seconds until BalloonBroken stops
 * the swing, recolours it, starts its animator and snow, frees the chain joint and fades the rope
 * away.
 */
using UnityEngine;
using System.Collections;

public class ClampBalloon : MonoBehaviour
{
    public Color balloonColor;
    public LineRenderer ropeLr;
    public HingeJoint2D chainHj;
    public ParticleSystem snowParticle;
    void Start()
    {
        InvokeRepeating("BalloonSwing", 5f, 5f);
    }

    void BalloonSwing()
    {
        // Integer Range gives -4 to 4, so each swing is a horizontal force between -40 and 40.
        rigidbody2D.AddForce(Vector2.right*Random.Range(-4, 5)*10);
    }

    public void BalloonBroken()
    {
        App.MgrAudio.Play("ballon_break", false, 1f, 1f);
        CancelInvoke("BalloonSwing");
        GetComponent<SpriteRenderer>().color = balloonColor;
        GetComponent<Animator>().enabled = true;
        snowParticle.Play();
        chainHj.connectedBody = null;
        chainHj.enabled = false;
        StartCoroutine(RopeDisappear());
    }

    IEnumerator RopeDisappear()
    {
        float n = 1f;
        // Alpha drops by 0.1 every 0.1 s, so the rope fades over about a second before its object
        // is destroyed.
        while (n>0f)
        {
            n -= 0.1f;
            ropeLr.SetColors(new Color(0.451f,0.451f,0.451f,n), new Color(0.451f, 0.451f, 0.451f, n));
            yield return new WaitForSeconds(0.1f);
        }
        Destroy(ropeLr.gameObject);
    }
}
