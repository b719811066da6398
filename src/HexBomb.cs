/*
 * Plays a bomb effect. StartBoom plays the appear sound and grows the bomb to Hex.hexScale in
 * about 0.1 second (t rises by 10 per second). If the given hex still exists, its connection is
 * removed and it is destroyed. The animator is then enabled, the default clip plays 0.35 seconds
 * later, and the bomb destroys itself 0.15 seconds after that.
 */
using UnityEngine;
using System.Collections;

public class HexBomb : MonoBehaviour {

    public AudioClip boomAppear;
    public const int bombScore = 10;

    private ConnectionManager connectionManager;

    private Animator hexBombAnimator;
    private AudioSource audioSource;

    private void Awake()
    {
        hexBombAnimator = GetComponent<Animator>();

        connectionManager = GameObject.Find("ConnectionManager").GetComponent<ConnectionManager>();
    }

    public void StartBoom(Transform existHex)
    {
        // audioSource is set only here, so Boom's later Play call relies on StartBoom having run
        // first.
        audioSource = GetComponent<AudioSource>();
        audioSource.PlayOneShot(boomAppear);

        StartCoroutine(Boom(existHex));
    }

    IEnumerator Boom(Transform existHex)
    {
        float t = 0;
        var startScale = transform.localScale;
        transform.GetComponent<SpriteRenderer>().sortingOrder = 1;
        while (t < 1)
        {
            t += 10 * Time.deltaTime;
            transform.localScale = Vector3.Lerp(startScale, Hex.hexScale, t);
            yield return null;
        }

        if (existHex)
        {
            connectionManager.RemoveConnection(existHex.gameObject.GetInstanceID());
            Destroy(existHex.gameObject);
        }

        hexBombAnimator.enabled = true;

        yield return new WaitForSeconds(0.35f);

        audioSource.Play();

        yield return new WaitForSeconds(0.15f);

        Destroy(gameObject);
    }

}
