/*
 * Drives one thrown axe. Until its first hit it spins, flies forward along +z and shrinks; it then
 * handles that hit according to the tag of the object it struck. BladeProxy passes it contacts
 * through ProxyOnCollisionEnter and ProxyOnTriggerEnter, and the hit flag makes sure only the
 * first contact is handled. A hit streak is kept across axes in the "ConTinAtk" PlayerPrefs key,
 * and "Atk" is set to 1 on a scoring hit and to 0 on a streak reset. Targets and bosses raise the
 * streak and add score, while walls, danger objects and most wood reset it. clickPosition must be
 * set before a target, boss or wood hit, because the axe is pinned at its x and y.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AxeController : MonoBehaviour
{
    /// <summary>
    /// Assigned to the main texture of each shattered target piece; pieces tagged Danger get
    /// postHitDangerTex instead.
    /// </summary>
    public Texture postHitTex;
    public Texture postHitDangerTex;
    [HideInInspector]
    public Rigidbody rb;
    [HideInInspector]
    public bool hit;
    private GameController gc;
    private ButtonCanvas bc;
    AudioSource aS;
    /// <summary>
    /// Each array needs at least one clip, because a clip is picked with Random.Range(0, Length),
    /// which returns an index from 0 to Length − 1.
    /// </summary>
    public AudioClip[] wallHitSound;
    public AudioClip[] woodHitSound;
    public AudioClip[] targetHitSound;
    public AudioClip[] dangerHitSound;
    public AudioClip swing;
    public AudioClip fireSwing;
    public GameObject woodParticles;
    public GameObject wallParticles;
    public GameObject targetParticles;
    public GameObject bossParticle;

    public float moveSpeed = 5f;
    public float rotSpeed = 5f;
    public float scaleSpeed = 7f;
    /// <summary>
    /// Distance along −z in front of the struck object at which the axe is pinned; bossOffset is
    /// used instead of targetOffset when a boss is hit.
    /// </summary>
    public float targetOffset = 1f;
    public float bossOffset = 3f;

    public Vector3 clickPosition;

    /// <summary>
    /// Each Vector2 holds a min and a max for Random.Range, sampled again for every shattered
    /// piece; for example, shatterUpForce gives an upward force between 400 and 500.
    /// </summary>
    public Vector2 shatterUpForce = new Vector2(400f, 500f);
    public Vector2 shatterFrontForce = new Vector2(200f, 300f);
    public Vector2 explosionForce = new Vector2(200f, 250f);
    public Vector2 torque = new Vector2(30f, 70f);
    public float explosionRadius = 50f;

    void Start()
    {
        // A "Source" preference of 1 disables this AudioSource, and the hit handlers play their
        // one-shot sounds only when the preference is 0.
        if (PlayerPrefs.GetInt("Source") == 1)
        {
            GetComponent<AudioSource>().enabled = false;
        }
        else
        {
            GetComponent<AudioSource>().enabled = true;
        }
        rb = GetComponent<Rigidbody>();
        // The axe starts at scale 8 so that Update can shrink it toward 0.9 during flight.
        transform.localScale = new Vector3(8, 8, 8);
        gc = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        bc = GameObject.FindGameObjectWithTag("ButtonCanvas").GetComponent<ButtonCanvas>();
        aS = GetComponent<AudioSource>();
        // When an object tagged BossParent exists, the nested grandchild object is shown and the
        // fire swing clip plays instead of the normal swing.
        GameObject boss = GameObject.FindGameObjectWithTag("BossParent");
        if (boss != null)
        {
            transform.GetChild(0).transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(true);
            aS.clip = fireSwing;
            aS.Play();
        }
        else
        {
            aS.clip = swing;
            aS.Play();
        }

    }

    void Update()
    {
        // Flight step, run only until the first hit: spin rotSpeed degrees per frame about x, hold
        // the velocity at moveSpeed along +z, and ease the scale toward 0.9.
        if (hit == false)
        {
            transform.Rotate(new Vector3(rotSpeed, 0f, 0f));
            rb.velocity = Vector3.forward * moveSpeed;

            // At 60 fps the lerp factor is about 7/60 ≈ 0.117, so the first frame takes the scale
            // from 8 to about 8 − 0.117 × 7.1 ≈ 7.17.
            Vector3 scale = Vector3.Lerp(transform.localScale, new Vector3(.9f, .9f, .9f), Time.deltaTime * scaleSpeed);
            transform.localScale = scale;
        }

    }

    /// <summary>
    /// Wall contact from BladeProxy. It resets the streak, lets the axe fall freely under gravity,
    /// spawns wall particles at spawn's x and y with z fixed at 3, plays a wall clip on the axe's
    /// own source, and destroys the axe after 3 seconds.
    /// </summary>
    public void ProxyOnCollisionEnter(GameObject other, Transform  spawn)
    {
        if (other.gameObject.tag == "Wall" && hit == false)
        {
            PlayerPrefs.SetInt("ConTinAtk", 0);
            PlayerPrefs.SetInt("Atk", 0);
            hit = true;
            rb.useGravity = true;
            rb.constraints = RigidbodyConstraints.None;
            Instantiate(wallParticles, new Vector3(spawn.position.x, spawn.position.y, 3), Quaternion.identity);

            aS.Stop();
            aS.clip = wallHitSound[UnityEngine.Random.Range(0, wallHitSound.Length)];
            aS.Play();

            Destroy(gameObject, 3);

        }
    }
    /// <summary>
    /// Trigger contact from BladeProxy, branched on the other object's tag. Every branch requires
    /// hit to be false, and pieces that a shatter sets to Untagged no longer match any branch for
    /// later axes.
    /// </summary>
    public void ProxyOnTriggerEnter(GameObject other)
    {


        if ((other.gameObject.tag == "Target" || other.gameObject.tag == "Danger") && hit == false)
        {

            hit = true;
            transform.localScale = new Vector3(1, 1, 1);

            if (other.gameObject.tag == "Danger")
            {
                PlayerPrefs.SetInt("ConTinAtk", 0);
                PlayerPrefs.SetInt("Atk", 0);
                bc.Boom = true;
                bc.lose = true;
                Debug.Log("DangertHit");
                if (PlayerPrefs.GetInt("Source") == 0)
                {
                    // The clip plays on a temporary GameObject that is destroyed after the clip's
                    // length, so the sound does not depend on this axe's AudioSource.
                    GameObject go = new GameObject("HitSound");
                    AudioSource aS = go.AddComponent<AudioSource>();
                    aS.clip = dangerHitSound[UnityEngine.Random.Range(0, dangerHitSound.Length)];
                    aS.Play();
                    Destroy(aS.gameObject, aS.clip.length);
                }
            }
            else
            {
                // Streak example: a third hit in a row makes ConTinAtk 3, so a Contin popup spawns
                // and the score rises by 10 plus (3 − 1) × 10 = 20. A first hit (ConTinAtk 1) adds
                // only 10 and shows no popup.
                PlayerPrefs.SetInt("ConTinAtk", PlayerPrefs.GetInt("ConTinAtk") + 1);

                if (PlayerPrefs.GetInt("ConTinAtk") >= 2)
                {
                    GameObject gScore = Instantiate(Resources.Load<GameObject>("Contin"));
                    gScore.transform.position = other.transform.position + new Vector3(-0.25f, 1f, -1f);
                    if (PlayerPrefs.GetInt("ConTinAtk") >= 10)
                    {
                        // Two-digit streaks show the ones digit in Time and the tens digit in
                        // Time2; for example, 12 loads ConTin/2 and ConTin/1. For streaks of 2 to
                        // 9 only Time is shown, and a streak of 100 or more shows only its last
                        // two digits.
                        gScore.transform.Find("Time").gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("ConTin/" + (PlayerPrefs.GetInt("ConTinAtk") % 10).ToString());
                        gScore.transform.Find("Time2").gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("ConTin/" + (PlayerPrefs.GetInt("ConTinAtk") / 10 % 10).ToString());
                    }
                    else
                    {
                        gScore.transform.Find("Time").gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("ConTin/" + PlayerPrefs.GetInt("ConTinAtk").ToString());
                        gScore.transform.Find("Time2").gameObject.SetActive(false);
                    }
                }

                PlayerPrefs.SetInt("Atk", 1);
                bc.AddScore(10);
                if (PlayerPrefs.GetInt("ConTinAtk") >= 2)
                {
                    bc.AddScore((PlayerPrefs.GetInt("ConTinAtk") - 1) * 10);
                }


                Debug.Log("TargetHit");
                if (PlayerPrefs.GetInt("Source") == 0)
                {
                    GameObject go = new GameObject("HitSound");
                    AudioSource aS = go.AddComponent<AudioSource>();
                    aS.clip = targetHitSound[UnityEngine.Random.Range(0, targetHitSound.Length)];
                    aS.Play();
                    Destroy(aS.gameObject, aS.clip.length);
                }
            }

            // Pins the axe: a fixed 25° tilt, x and y taken from clickPosition, z set targetOffset
            // in front of the target, and kinematic so that physics no longer moves it.
            transform.rotation = Quaternion.Euler(25f, 0f, 0f);
            transform.position = new Vector3(clickPosition.x, clickPosition.y, other.transform.position.z - targetOffset);
            rb.isKinematic = true;

            Rigidbody[] allChildrenRBs;
            // Shatters every Rigidbody under the target's parent except Player-tagged ones. For
            // each piece it swaps the texture, releases gravity and constraints, and clears the
            // tag on the piece and its grandparent. It then adds random upward, backward (−z) and
            // explosive forces plus spin about y, and destroys the piece after 5 seconds.
            allChildrenRBs = other.gameObject.transform.parent.transform.GetComponentsInChildren<Rigidbody>();

            for (int e = 0; e < allChildrenRBs.Length; e++)
            {
                if (allChildrenRBs[e].gameObject.tag != "Player")
                {
                    if (allChildrenRBs[e].gameObject.tag == "Danger")
                    {
                        allChildrenRBs[e].GetComponent<MeshRenderer>().material.SetTexture("_MainTex", postHitDangerTex);
                    }
                    else
                    {
                        allChildrenRBs[e].GetComponent<MeshRenderer>().material.SetTexture("_MainTex", postHitTex);
                    }

                    allChildrenRBs[e].useGravity = true;
                    allChildrenRBs[e].constraints = RigidbodyConstraints.None;
                    allChildrenRBs[e].tag = "Untagged";
                    allChildrenRBs[e].transform.parent.transform.parent.tag = "Untagged";

                    float shatterUpForceRandom = UnityEngine.Random.Range(shatterUpForce.x, shatterUpForce.y);
                    float shatterFrontForceRandom = UnityEngine.Random.Range(shatterFrontForce.x, shatterFrontForce.y);
                    float explosionForceRandom = UnityEngine.Random.Range(explosionForce.x, explosionForce.y);
                    float torqueRandom = UnityEngine.Random.Range(torque.x, torque.y);

                    allChildrenRBs[e].AddForce(new Vector3(0f, shatterUpForceRandom, -shatterFrontForceRandom));
                    // The explosion is centred on each piece's own parent, so pieces that share a
                    // parent are pushed apart from one point.
                    allChildrenRBs[e].AddExplosionForce(explosionForceRandom, allChildrenRBs[e].transform.parent.transform.position, explosionRadius);
                    allChildrenRBs[e].AddTorque(Vector3.up * torqueRandom);
                    Destroy(allChildrenRBs[e].gameObject, 5f);
                }

            }

            // GetComponentsInParent covers the target and its ancestors. Each MovementScript
            // without dontDestroy is removed together with the iTween on its object, which stops
            // that motion.
            MovementScript[] movScript = other.gameObject.GetComponentsInParent<MovementScript>();
            if (movScript.Length > 0)
            {
                for (int i = 0; i < movScript.Length; i++)
                {
                    if (movScript[i].dontDestroy == false)
                    {
                        Destroy(movScript[i].GetComponent<iTween>());
                        Destroy(movScript[i]);
                    }
                }
            }

            // The axe's parent is attached to the target's grandparent if it has one, otherwise to
            // the target's parent, so the stuck axe moves with that object.
            if (other.gameObject.transform.parent.transform.parent != null)
            {
                transform.parent.parent = other.gameObject.transform.parent.transform.parent;
            }
            else
            {
                transform.parent.parent = other.gameObject.transform.parent;
            }
            // Disables the BoxCollider on the second child of the axe's parent, so the stuck axe
            // raises no further contacts through it.
            transform.parent.GetChild(1).GetComponent<BoxCollider>().enabled = false;

            Instantiate(targetParticles, transform.GetChild(0).GetChild(0).position, Quaternion.identity);

            // EZCameraShake ShakeOnce with magnitude 3, roughness 7, no fade-in and a 0.8-second
            // fade-out.
            EZCameraShake.CameraShaker.Instance.ShakeOnce(3f, 7f, 0f, 0.8f);

        }
        else if (other.gameObject.tag == "Boss" && hit == false)
        {
            // Boss hits use the same streak and scoring rules as targets, then subtract damage
            // from the BossScript found on the boss object or its ancestors.
            PlayerPrefs.SetInt("ConTinAtk", PlayerPrefs.GetInt("ConTinAtk") + 1);

            if (PlayerPrefs.GetInt("ConTinAtk") >= 2)
            {
                GameObject gScore = Instantiate(Resources.Load<GameObject>("Contin"));
                gScore.transform.position = other.transform.position + new Vector3(-0.25f, 1f, -1f);
                if (PlayerPrefs.GetInt("ConTinAtk") >= 10)
                {
                    gScore.transform.Find("Time").gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("ConTin/" + (PlayerPrefs.GetInt("ConTinAtk") % 10).ToString());
                    gScore.transform.Find("Time2").gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("ConTin/" + (PlayerPrefs.GetInt("ConTinAtk") / 10 % 10).ToString());
                }
                else
                {
                    gScore.transform.Find("Time").gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("ConTin/" + PlayerPrefs.GetInt("ConTinAtk").ToString());
                    gScore.transform.Find("Time2").gameObject.SetActive(false);
                }
            }
            PlayerPrefs.SetInt("Atk", 1);
            bc.AddScore(10);
            if (PlayerPrefs.GetInt("ConTinAtk") >= 2)
            {
                bc.AddScore((PlayerPrefs.GetInt("ConTinAtk") - 1) * 10);
            }
            Debug.Log("BossHit");
            other.gameObject.GetComponentInParent<BossScript>().health -= other.gameObject.GetComponentInParent<BossScript>().damage;
            // The slider shows the remaining health and is hidden when its value equals 0.
            bc.bossSlider.value = other.gameObject.GetComponentInParent<BossScript>().health;
            if (bc.bossSlider.value == 0)
            {
                bc.bossSlider.gameObject.SetActive(false);
            }
            hit = true;
            transform.localScale = new Vector3(1, 1, 1);

            transform.rotation = Quaternion.Euler(25f, 0f, 0f);
            // Pinned the same way as on a target, but bossOffset in front, and parented to the
            // boss object's grandparent.
            transform.position = new Vector3(clickPosition.x, clickPosition.y, other.transform.position.z - bossOffset);
            rb.isKinematic = true;
            transform.parent.GetChild(1).GetComponent<BoxCollider>().enabled = false;
            transform.parent.parent = other.gameObject.transform.parent.transform.parent;

            Instantiate(targetParticles, transform.GetChild(0).GetChild(0).position, Quaternion.identity);
            if (PlayerPrefs.GetInt("Source") == 0)
            {
                GameObject go = new GameObject("HitSound");
                AudioSource aS = go.AddComponent<AudioSource>();
                aS.clip = targetHitSound[UnityEngine.Random.Range(0, targetHitSound.Length)];
                aS.Play();
                Destroy(aS.gameObject, aS.clip.length);
            }

            // Defeat: boss particles at the hit object's parent, the same shatter as a target but
            // with textures left unchanged, the danger clip, and every Player-tagged object
            // destroyed, including this axe. Destroy takes effect only after the current update,
            // so the movement-script removal below still runs.
            if (other.gameObject.GetComponentInParent<BossScript>().health <= 0)
            {
                Instantiate(bossParticle, other.transform.parent.position, Quaternion.identity);
                Rigidbody[] allChildrenRBs;
                allChildrenRBs = other.gameObject.transform.parent.transform.GetComponentsInChildren<Rigidbody>();

                for (int e = 0; e < allChildrenRBs.Length; e++)
                {
                    if (allChildrenRBs[e].gameObject.tag != "Player")
                    {

                        allChildrenRBs[e].useGravity = true;
                        allChildrenRBs[e].constraints = RigidbodyConstraints.None;
                        allChildrenRBs[e].tag = "Untagged";
                        allChildrenRBs[e].transform.parent.transform.parent.tag = "Untagged";

                        float shatterUpForceRandom = UnityEngine.Random.Range(shatterUpForce.x, shatterUpForce.y);
                        float shatterFrontForceRandom = UnityEngine.Random.Range(shatterFrontForce.x, shatterFrontForce.y);
                        float explosionForceRandom = UnityEngine.Random.Range(explosionForce.x, explosionForce.y);
                        float torqueRandom = UnityEngine.Random.Range(torque.x, torque.y);

                        allChildrenRBs[e].AddForce(new Vector3(0f, shatterUpForceRandom, -shatterFrontForceRandom));
                        allChildrenRBs[e].AddExplosionForce(explosionForceRandom, allChildrenRBs[e].transform.parent.transform.position, explosionRadius);
                        allChildrenRBs[e].AddTorque(Vector3.up * torqueRandom);
                        Destroy(allChildrenRBs[e].gameObject, 5f);

                    }

                }


                if (PlayerPrefs.GetInt("Source") == 0)
                {
                    GameObject go = new GameObject("HitSound");
                    AudioSource aS = go.AddComponent<AudioSource>();
                    aS.clip = dangerHitSound[UnityEngine.Random.Range(0, dangerHitSound.Length)];
                    aS.Play();
                    Destroy(aS.gameObject, aS.clip.length);
                }
                GameObject[] axes = GameObject.FindGameObjectsWithTag("Player");

                for (int i = 0; i < axes.Length; i++)
                {
                    Destroy(axes[i].gameObject);
                }

                MovementScript[] movScript = other.gameObject.GetComponentsInParent<MovementScript>();
                if (movScript.Length > 0)
                {
                    for (int i = 0; i < movScript.Length; i++)
                    {
                        if (movScript[i].dontDestroy == false)
                        {
                            Destroy(movScript[i].GetComponent<iTween>());
                            Destroy(movScript[i]);
                        }
                    }
                }
            }
        }
        else if (other.gameObject.tag == "Wood" && hit == false)
        {

            // Wood resets the streak, except that an object named BoardHolderSingle resets it only
            // when its parent's first child has the same name.
            if (other.gameObject.name == "BoardHolderSingle")
            {
                if (other.gameObject.transform.parent.GetChild(0).name == other.gameObject.name)
                {
                    PlayerPrefs.SetInt("ConTinAtk", 0);
                    PlayerPrefs.SetInt("Atk", 0);
                }
            }
            else
            {
                PlayerPrefs.SetInt("ConTinAtk", 0);
                PlayerPrefs.SetInt("Atk", 0);
            }
            hit = true;
            transform.rotation = Quaternion.Euler(25f, 0f, 0f);
            transform.position = new Vector3(clickPosition.x, clickPosition.y, other.transform.position.z - targetOffset);
            rb.isKinematic = true;
            // Unlike a target hit, the axe is not destroyed; it stays parented to the wood's
            // parent.
            transform.parent.parent = other.gameObject.transform.parent;
            // The collider becomes a trigger at once and is then disabled 0.05 seconds later by
            // ColliderOff.
            transform.parent.GetChild(1).GetComponent<BoxCollider>().isTrigger = true;
            StartCoroutine(ColliderOff(transform.parent.GetChild(1).GetComponentInChildren<BoxCollider>()));

            Instantiate(woodParticles, transform.GetChild(0).GetChild(0).position, Quaternion.identity);

            aS.Stop();
            aS.clip = woodHitSound[UnityEngine.Random.Range(0, woodHitSound.Length)];
            aS.Play();
        }

    }

    /// <summary>
    /// Waits 0.05 seconds of scaled game time, then disables the given collider.
    /// </summary>
    IEnumerator ColliderOff(BoxCollider collider)
    {
        yield return new WaitForSeconds(0.05f);
        collider.enabled = false;
    }
}
