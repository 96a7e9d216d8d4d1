/*
 * Moves a projectile along a straight line by hand each frame and raycasts the segment it covered
 * since the last frame, so a fast shot cannot skip past colliders between frames. The tag of the
 * struck object picks the impact, hole and sound arrays, and it decides whether the bullet passes
 * through (glass, water), may bounce (metal) or stops. Start seeds the positions and velocity and
 * schedules StopEmit and Kill on timers, so the bullet is destroyed after life seconds even if it
 * never hits. When applyForceAndDamage is set, each hit also sends damage and an impulse to the
 * struck object.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Weapon/Bullet")]
public class Bullet : MonoBehaviour
{
    /// <summary>
    /// Units per second along the spawn facing; at 500 and 60 frames per second, each frame's ray
    /// covers about 8.3 units.
    /// </summary>
    public float speed = 500f;
    /// <summary>
    /// Seconds until Kill destroys the bullet whether or not it has hit anything.
    /// </summary>
    public float life = 3f;
    /// <summary>
    /// Seconds until StopEmit turns off the child particle emitter, if there is one.
    /// </summary>
    public float emitTime = 3f;
    /// <summary>
    /// When false, hits still spawn effects and stop or deflect the bullet, but they send no
    /// ApplyDamage and add no force.
    /// </summary>
    public bool applyForceAndDamage = true;
    public float impactForce = 10f;
    /// <summary>
    /// Halved on each metal ricochet, so the default 20 falls to 10 on the first bounce and to 5 on
    /// the second.
    /// </summary>
    public float damage = 20f;
    public bool ricochets = true;
    public bool shootThroughGlass = true;
    /// <summary>
    /// Compared as glassCounter &lt;= glassWalls with the counter starting at 0, so the default 6
    /// lets seven glass or water surfaces be crossed before the bullet stops.
    /// </summary>
    public int glassWalls = 6;
    /// <summary>
    /// A value of -1 sets every bit, so by default the raycast tests all layers.
    /// </summary>
    public LayerMask bulletLayerMask = -1;
    /// <summary>
    /// Spawned half a unit off the surface on every non-glass, non-water hit, ricochets included;
    /// on glass or water it spawns only when the bullet stops there.
    /// </summary>
    public GameObject explosion;
    /// <summary>
    /// Each material has impact, hole and sound arrays; one element is picked at random per hit,
    /// and an empty array simply skips that effect.
    /// </summary>
    public GameObject[] bulletThingImpact;
    public GameObject[] bulletThingHole;
    public AudioClip[] bulletThingSound;
    public GameObject[] bulletDirtImpact;
    public GameObject[] bulletDirtHole;
    public AudioClip[] bulletDirtSound;
    public GameObject[] bulletConcreteImpact;
    public GameObject[] bulletConcreteHole;
    public AudioClip[] bulletConcreteSound;
    public GameObject[] bulletMetalImpact;
    public GameObject[] bulletMetalHole;
    public AudioClip[] bulletMetalSound;
    public GameObject[] bulletWoodImpact;
    public GameObject[] bulletWoodHole;
    public AudioClip[] bulletWoodSound;
    public GameObject[] bulletGlassImpact;
    public GameObject[] bulletGlassHole;
    public AudioClip[] bulletGlassSound;
    public GameObject[] bulletWaterImpact;
    public AudioClip[] bulletWaterSound;
    public GameObject[] bulletFleshImpact;
    public GameObject[] bulletFleshHole;
    /// <summary>
    /// Splats spawn only while GameStatus.projectorsAllowed is true, and flesh holes spawn only
    /// together with a splat.
    /// </summary>
    public GameObject[] bulletFleshSplat;
    public AudioClip[] bulletFleshSound;
    /// <summary>
    /// Applied to each one-shot AudioSource that PlayAudioClip creates.
    /// </summary>
    public float audioMinDistance = 1f;
    public float pitchMin = 0.9f;
    public float pitchMax = 1.1f;
    /// <summary>
    /// When true, Kill unparents the child objects before destroying the bullet, so they stay in
    /// the scene.
    /// </summary>
    public bool detachChildren;
    private ParticleEmitter emitter;
    private Vector3 velocity;
    /// <summary>
    /// newPos and oldPos are the end and start of the segment raycast each frame; oldPos catches up
    /// at the end of Update.
    /// </summary>
    private Vector3 newPos;
    private Vector3 oldPos;
    /// <summary>
    /// Once set, Update returns at once until the pending Destroy removes the object.
    /// </summary>
    private bool hasHit = false;
    /// <summary>
    /// Because the check is &lt;= 3, at most four metal bounces can happen.
    /// </summary>
    private int ricoshetCounter = 0;
    private int glassCounter = 0;

    public virtual void Start()
    {
        // Stays null when no child has an emitter; StopEmit and Kill both check for that.
        emitter = (ParticleEmitter)GetComponentInChildren(typeof(ParticleEmitter));
        newPos = transform.position;
        oldPos = newPos;
        velocity = speed * transform.forward;
        Invoke("StopEmit", emitTime);
        Invoke("Kill", life);
    }

    public virtual void Update()
    {
        // check never changes, so the flesh branch below compares projectorsAllowed with true.
        bool check = true;
        if (hasHit) return;
        // The step is velocity times deltaTime; the ray then tests the whole step from oldPos.
        newPos += velocity * Time.deltaTime;
        Vector3 direction = newPos - oldPos;
        float distance = direction.magnitude;
        // Distance is zero when velocity or deltaTime is zero, and then no ray is cast.
        if (!(distance <= 0))
        {
            RaycastHit hit;
            hit = new RaycastHit();
            if (Physics.Raycast(oldPos, direction, out hit, distance, bulletLayerMask.value))
            {
                // Turns a prefab's up axis onto the surface normal, so effects and decals face out
                // of the surface.
                Quaternion qho = Quaternion.FromToRotation(Vector3.up, hit.normal);
                Vector3 position;
                if (hit.transform.tag == "Glass" || hit.transform.tag == "Water")
                {
                    if (shootThroughGlass && glassCounter <= glassWalls)
                    {
                        // Putting newPos 0.1 behind the surface makes the next frame's ray start
                        // past the pane, so it is not hit again; the rest of this frame's step is
                        // not travelled.
                        newPos = hit.point - hit.normal * 0.1f;
                        glassCounter = glassCounter + 1;
                    }
                    else
                    {
                        newPos = hit.point;
                        if (explosion)
                        {
                            position = hit.point + hit.normal * 0.5f;
                            UnityEngine.Object.Instantiate(explosion, position, qho);
                        }
                        // Setting hasHit makes the final check below destroy the bullet.
                        hasHit = true;
                    }
                    if (hit.transform.tag == "Glass")
                    {
                        if (bulletGlassImpact.Length != 0) UnityEngine.Object.Instantiate(bulletGlassImpact[UnityEngine.Random.Range(0, bulletGlassImpact.Length)], hit.point, qho);
                        if (bulletGlassHole.Length != 0)
                        {
                            GameObject hitCrack71 = (GameObject)UnityEngine.Object.Instantiate(bulletGlassHole[UnityEngine.Random.Range(0, bulletGlassHole.Length)], hit.point, qho);
                            // Parenting the hole to the struck transform keeps it on that object
                            // as it moves.
                            hitCrack71.transform.parent = hit.transform;
                        }
                        if (bulletGlassSound.Length != 0) this.PlayAudioClip(bulletGlassSound[UnityEngine.Random.Range(0, bulletGlassSound.Length)], hit.point);
                    }
                    else
                    {
                        if (bulletWaterImpact.Length != 0) UnityEngine.Object.Instantiate(bulletWaterImpact[UnityEngine.Random.Range(0, bulletWaterImpact.Length)], hit.point, qho);
                        if (bulletWaterSound.Length != 0) this.PlayAudioClip(bulletWaterSound[UnityEngine.Random.Range(0, bulletWaterSound.Length)], hit.point);
                    }
                }
                else
                {
                    // The bullet stops at the contact point for this frame; after a metal ricochet
                    // it moves on from here with the new velocity.
                    newPos = hit.point;
                    // Turns a prefab's forward axis along the shot; only the flesh effects use it.
                    Quaternion qtf = Quaternion.FromToRotation(Vector3.forward, direction);
                    if (explosion)
                    {
                        position = hit.point + hit.normal * 0.5f;
                        UnityEngine.Object.Instantiate(explosion, position, qho);
                    }
                    if (hit.transform.tag == "Thing")
                    {
                        if (bulletThingImpact.Length != 0) UnityEngine.Object.Instantiate(bulletThingImpact[UnityEngine.Random.Range(0, bulletThingImpact.Length)], hit.point, qho);
                        if (bulletThingHole.Length != 0)
                        {
                            GameObject hitCrack70 = (GameObject)UnityEngine.Object.Instantiate(bulletThingHole[UnityEngine.Random.Range(0, bulletThingHole.Length)], hit.point, qho);
                            hitCrack70.transform.parent = hit.transform;
                        }
                        if (bulletThingSound.Length != 0) this.PlayAudioClip(bulletThingSound[UnityEngine.Random.Range(0, bulletThingSound.Length)], hit.point);
                    }
                    else if (hit.transform.tag == "Dirt")
                    {
                        if (bulletDirtImpact.Length != 0) UnityEngine.Object.Instantiate(bulletDirtImpact[UnityEngine.Random.Range(0, bulletDirtImpact.Length)], hit.point, qho);
                        if (bulletDirtHole.Length != 0)
                        {
                            GameObject hitCrack60 = (GameObject)UnityEngine.Object.Instantiate(bulletDirtHole[UnityEngine.Random.Range(0, bulletDirtHole.Length)], hit.point, qho);
                            hitCrack60.transform.parent = hit.transform;
                        }
                        if (bulletDirtSound.Length != 0) this.PlayAudioClip(bulletDirtSound[UnityEngine.Random.Range(0, bulletDirtSound.Length)], hit.point);
                    }
                    else if (hit.transform.tag == "Concrete")
                    {
                        if (bulletConcreteImpact.Length != 0) UnityEngine.Object.Instantiate(bulletConcreteImpact[UnityEngine.Random.Range(0, bulletConcreteImpact.Length)], hit.point, qho);
                        if (bulletConcreteHole.Length != 0)
                        {
                            GameObject hitCrack61 = (GameObject)UnityEngine.Object.Instantiate(bulletConcreteHole[UnityEngine.Random.Range(0, bulletConcreteHole.Length)], hit.point, qho);
                            hitCrack61.transform.parent = hit.transform;
                        }
                        if (bulletConcreteSound.Length != 0) this.PlayAudioClip(bulletConcreteSound[UnityEngine.Random.Range(0, bulletConcreteSound.Length)], hit.point);
                    }
                    else if (hit.transform.tag == "Metal")
                    {
                        // A bounce needs a glancing hit, more than 45 degrees between the path and
                        // the inward normal, plus a 50% roll; a hit at 30 degrees never bounces.
                        if (ricochets && ricoshetCounter <= 3 && !(Vector3.Angle(direction, -hit.normal) <= 45) && !(UnityEngine.Random.value >= 0.5f))
                        {
                            // Reflecting over -normal gives the same result as reflecting over the
                            // normal, so the velocity mirrors off the surface.
                            velocity = Vector3.Reflect(velocity, -hit.normal);
                            // Only the world z component is scaled, by 0.1 to 0.3; for example, a
                            // z of 400 becomes 40 to 120, while x and y keep their reflected
                            // values.
                            velocity.z *= UnityEngine.Random.Range(0.1f, 0.3f);
                            damage *= 0.5f;
                            ricoshetCounter = ricoshetCounter + 1;
                        }
                        else hasHit = true;
                        if (bulletMetalImpact.Length != 0) UnityEngine.Object.Instantiate(bulletMetalImpact[UnityEngine.Random.Range(0, bulletMetalImpact.Length)], hit.point, qho);
                        if (bulletMetalHole.Length != 0)
                        {
                            GameObject hitCrack63 = (GameObject)UnityEngine.Object.Instantiate(bulletMetalHole[UnityEngine.Random.Range(0, bulletMetalHole.Length)], hit.point, qho);
                            hitCrack63.transform.parent = hit.transform;
                        }
                        if (bulletMetalSound.Length != 0) this.PlayAudioClip(bulletMetalSound[UnityEngine.Random.Range(0, bulletMetalSound.Length)], hit.point);
                    }
                    else if (hit.transform.tag == "Wood")
                    {
                        if (bulletWoodImpact.Length != 0) UnityEngine.Object.Instantiate(bulletWoodImpact[UnityEngine.Random.Range(0, bulletWoodImpact.Length)], hit.point, qho);
                        if (bulletWoodHole.Length != 0)
                        {
                            GameObject hitCrack64 = (GameObject)UnityEngine.Object.Instantiate(bulletWoodHole[UnityEngine.Random.Range(0, bulletWoodHole.Length)], hit.point, qho);
                            hitCrack64.transform.parent = hit.transform;
                        }
                        if (bulletWoodSound.Length != 0) this.PlayAudioClip(bulletWoodSound[UnityEngine.Random.Range(0, bulletWoodSound.Length)], hit.point);
                    }
                    else if (hit.transform.tag == "Flesh" || hit.transform.tag == "Player" || hit.transform.tag == "Friend" || hit.transform.tag == "Enemy")
                    {
                        if (bulletFleshImpact.Length != 0) UnityEngine.Object.Instantiate(bulletFleshImpact[UnityEngine.Random.Range(0, bulletFleshImpact.Length)], hit.point, qtf);
                        if (bulletFleshSplat.Length != 0 && GameStatus.projectorsAllowed == check)
                        {
                            UnityEngine.Object.Instantiate(bulletFleshSplat[UnityEngine.Random.Range(0, bulletFleshSplat.Length)], hit.point, qtf);
                            // The shared GameStatus.projectors count goes up once for each splat
                            // spawned.
                            GameStatus.projectors = GameStatus.projectors + 1;
                            if (bulletFleshHole.Length != 0)
                            {
                                GameObject hitCrack65 = (GameObject)UnityEngine.Object.Instantiate(bulletFleshHole[UnityEngine.Random.Range(0, bulletFleshHole.Length)], hit.point, qho);
                                hitCrack65.transform.parent = hit.transform;
                            }
                        }
                        if (bulletFleshSound.Length != 0) this.PlayAudioClip(bulletFleshSound[UnityEngine.Random.Range(0, bulletFleshSound.Length)], hit.point);
                    }
                    else
                    {
                        // Any tag not listed above falls back to the concrete effects.
                        if (bulletConcreteImpact.Length != 0) UnityEngine.Object.Instantiate(bulletConcreteImpact[UnityEngine.Random.Range(0, bulletConcreteImpact.Length)], hit.point, qho);
                        if (bulletConcreteHole.Length != 0)
                        {
                            GameObject hitCrack66 = (GameObject)UnityEngine.Object.Instantiate(bulletConcreteHole[UnityEngine.Random.Range(0, bulletConcreteHole.Length)], hit.point, qho);
                            hitCrack66.transform.parent = hit.transform;
                        }
                        if (bulletConcreteSound.Length != 0) this.PlayAudioClip(bulletConcreteSound[UnityEngine.Random.Range(0, bulletConcreteSound.Length)], hit.point);
                    }
                }
                // This runs on every hit, glass passes included; on a ricochet the halving above
                // already applies, so the bouncing hit itself deals 10 of the default 20.
                if (applyForceAndDamage)
                {
                    // DontRequireReceiver lets objects with no ApplyDamage handler take the hit
                    // without an error.
                    hit.transform.SendMessageUpwards("ApplyDamage", damage, SendMessageOptions.DontRequireReceiver);
                    // The force uses transform.forward, the spawn facing, because this code never
                    // rotates the bullet, even after a ricochet.
                    if (hit.rigidbody) hit.rigidbody.AddForce(transform.forward * impactForce, ForceMode.Impulse);
                }
                // Any other tag always ends the bullet; glass, water and metal end it only if
                // hasHit was set above. Destroy is deferred, so the position update below still
                // runs this frame.
                if (hit.transform.tag != "Glass" && hit.transform.tag != "Water" && hit.transform.tag != "Metal" || hasHit)
                {
                    hasHit = true;
                    Kill();
                }
            }
        }
        // Storing oldPos here makes the next frame's ray start where this one ended.
        oldPos = newPos;
        transform.position = newPos;
    }

    public virtual AudioSource PlayAudioClip(AudioClip clip, Vector3 position)
    {
        // Each sound gets its own object at the hit point, so it keeps playing after the bullet is
        // destroyed; the Destroy after clip.length removes that object once the clip ends.
        GameObject gameObject = new GameObject("One shot audio");
        gameObject.transform.position = position;
        AudioSource audioSource = (AudioSource)gameObject.AddComponent(typeof(AudioSource));
        audioSource.clip = clip;
        audioSource.volume = 1f;
        audioSource.minDistance = audioMinDistance;
        // Random pitch per shot; with the defaults it falls between 0.9 and 1.1.
        audioSource.pitch = UnityEngine.Random.Range(pitchMin, pitchMax);
        audioSource.Play();
        UnityEngine.Object.Destroy(gameObject, clip.length);
        return audioSource;
    }

    public virtual void StopEmit()
    {
        // Runs on the emitTime timer and only stops new particles from being emitted.
        if (emitter != null) emitter.emit = false;
    }

    public virtual void Kill()
    {
        if (emitter != null) emitter.emit = false;
        // The emitter is already stopped above, so detached children carry no further emission
        // from it.
        if (detachChildren) transform.DetachChildren();
        UnityEngine.Object.Destroy(gameObject);
    }
}
