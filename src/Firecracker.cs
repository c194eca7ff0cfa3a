/*
 * Moves one projectile from a start point to a target block along a quadratic Bezier curve through
 * a random waypoint, then explodes it. Fire sets up the path and activates the object. Update
 * advances it only while the time manager is playing, freezing or adding time; otherwise it pushes
 * the start time forward so a pause does not consume flight time. Near the end of the path, Update
 * calls Bomb, which switches to the blast effect and destroys the object 1.3 s later. Change skips
 * the flight and explodes in place.
 */
using UnityEngine;
using Zenletia.Game;
using Zenletia.Support;
using Zenletia.Model;

public class Firecracker : MonoBehaviour
{
    GameObject firecrackerObject;
    GameObject effectObject;
    GameObject targetSprite;

    /// <summary>
    /// Fraction of the flight elapsed, clamped to the range 0 to 1. A shrinking duration makes it
    /// rise faster.
    /// </summary>
    float T { get { return Mathf.Clamp01((Time.time - startTime) / duration); } }
    Vector3 start;
    Vector3 end;
    Vector3 waypoint;
    float startTime;
    float duration = 1.0f;
    bool isShot = false;
    Block block;
    bool lastFirecrackerInGroup = false;
    TimeManager timeManager;

    /// <summary>
    /// A null target returns before anything is set, so a pooled object stays inactive.
    /// </summary>
    public void Fire(Vector3 startPosition, Block target, bool lastFirecracker)
    {
        if(target == null)
        {
            return;
        }

        block = target;
        lastFirecrackerInGroup = lastFirecracker;
        // 位置を決める
        GetObjectReference();
        start = startPosition;
        // The target is converted into this object's local space because Update writes
        // localPosition; start is used as given.
        end = transform.InverseTransformPoint(target.gameObject.transform.position);
        waypoint = RandomWaypoint(start, end);
        // The marker is re-parented to the block so it follows the block until Bomb destroys it.
        targetSprite.transform.parent = block.gameObject.transform;
        targetSprite.transform.localPosition = Vector3.zero;
        targetSprite.transform.localScale = Vector3.one;
        targetSprite.SetActive(true);
        duration = 1.3f;
        startTime = Time.time;
        timeManager = BoardController.instance.TimeManager;

        gameObject.SetActive(true);
        isShot = true;
        SoundManager.instance.PlaySound("firework_fly");
    }

    void GetObjectReference()
    {
        firecrackerObject = transform.Find("missile").gameObject;
        effectObject = transform.Find("effect").gameObject;
        targetSprite = transform.Find("target").gameObject;
        effectObject.SetActive(false);
    }

    void Bomb()
    {
        transform.localRotation = Quaternion.Euler(Vector3.zero);
        firecrackerObject.SetActive(false);
        effectObject.SetActive(true);
        Destroy(targetSprite);
        SoundManager.instance.PlaySound("firework_block_remove");
        
        Invoke("Dispose", 1.3f);
    }

    public void Change()
    {
        GetObjectReference();
        Bomb();
    }

    void Dispose()
    {
        Destroy(gameObject);
        Destroy(targetSprite);
    }
    
    void Update()
    {
        if (!isShot)
        {
            return;
        }

        // When the game clears or fails, the projectile is destroyed at once without exploding.
        if (timeManager.IsClear() || timeManager.IsFail())
        {
            Dispose();
            return;
        }

        if (timeManager.IsStop())
        {
            firecrackerObject.transform.Find("tail").gameObject.SetActive(false);
        }
        else
        {
            firecrackerObject.transform.Find("tail").gameObject.SetActive(true);
        }

        // Advancing startTime by the frame time keeps T unchanged while time is stopped.
        if (!timeManager.IsPlay() && !timeManager.IsFreezed() && !timeManager.IsPlusTime())
        {
            startTime += Time.deltaTime;
            return;
        }

        // a and b are the two first-level lerps. Lerping between them gives the quadratic Bezier
        // point, and b minus a is the curve's tangent.
        float t = T;
        var a = Vector3.Lerp(start, waypoint, t);
        var b = Vector3.Lerp(waypoint, end, t);

        transform.localPosition = Vector3.Lerp(a, b, t);

        // bomb終了時に下の時差表現がでないよう、ここでdurationを強制的にデクリメントする.
        duration -= Time.deltaTime / 2.0f;

        // 方向を変える
        var dir = b - a;
        
        if (t < 0.85f)
        {
            // Turns the sprite to face the tangent. The sign terms pick the rotation side from the
            // tangent's x and y, and the heading freezes after t reaches 0.85.
            transform.localRotation = Quaternion.Euler(new Vector3(0, 0, Vector3.Angle(Vector3.up, dir.normalized) * (dir.x <= 0 ? 1 : -1) * (dir.y <= 0 ? -1 : 1)));
        }
        
        // ちょっと早めに弾ける
        if (t >= 0.98f)
        {
            // Cleared first so Update stops moving the projectile and Bomb runs only once.
            isShot = false;
            Bomb();
        }
    }

    Vector3 RandomWaypoint(Vector3 start, Vector3 end)
    {
        // The start point is not used. For positive end coordinates, each waypoint coordinate
        // falls between 0 and the end value; for example, an end of (300, 200) gives x in 0 to 300
        // and y in 0 to 200.
        var wayX = Mathf.Min(Random.Range(0f, end.x), end.x);
        var wayY = Mathf.Min(Random.Range(0f, end.y), end.y);
        return new Vector3(wayX, wayY, 0.0f);
    }
}
