/*
 * A spawner instance creates a leaf child every three seconds, while each leaf fades out and is
 * destroyed once its alpha reaches zero or its y falls to zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainmenuLeafParticle : MonoBehaviour
{
    public bool isParticleSpawner;
    public GameObject leaf;
    private float currentDeg;
    private float speed = 0.04f;
    // Start is called before the first frame update
    void Start()
    {
        if (isParticleSpawner)
        {
            StartCoroutine(SpawnLeaf());
        }
    }

    IEnumerator SpawnLeaf()
    {
        GameObject instantLeaf = Instantiate(leaf, this.transform);
        instantLeaf.transform.position = this.transform.position;
        yield return new WaitForSeconds(3);

        // Each run starts the next before ending, so spawning repeats while the object lives.
        StartCoroutine(SpawnLeaf());
    }

    // Update is called once per frame
    void Update()
    {
        if (isParticleSpawner)
        {
            return;
        }

        //destroy if out of screen
        if(this.transform.position.y <= 0)
        {
            Destroy(this.gameObject);
        }

        //fade away
        currentDeg += speed;
        float value = Mathf.Sin(Mathf.Deg2Rad * currentDeg);
        // currentDeg grows 0.04 per frame, so alpha reaches 0 after 2250 frames, when the angle
        // hits 90.
        this.gameObject.GetComponent<Image>().color = new Color(1, 1, 1, 1 - value);

        if (this.gameObject.GetComponent<Image>().color.a <= 0)
        {
            Destroy(this.gameObject);
        }
    }
}
