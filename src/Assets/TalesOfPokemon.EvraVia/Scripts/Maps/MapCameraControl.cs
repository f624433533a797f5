/*
 * Moves the map camera: each LateUpdate snaps it to the hero unless following is off or a move is
 * running. Come turns following off and tweens to a tile; following stays off until Back tweens to
 * where the hero stands at that call and turns it on again.
 */
using System;
using System.Collections;
using UnityEngine;

// The map camera: follows the hero; Come moves it to a tile (cut-scenes), Back returns it to the hero.
public class MapCameraControl : MonoBehaviour
{
    public static MapCameraControl Instance { get; private set; }

    public float moveTime = 0.5f;

    public bool isMoveing { get; private set; }

    bool follow = true;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    void LateUpdate()
    {
        if (follow && !isMoveing && PlayerControl.Instance != null)
        {
            SetPos(PlayerControl.Instance.transform.position);
        }
    }

    void SetPos(Vector3 pos)
    {
        transform.position = new Vector3(pos.x, pos.y, transform.position.z);
    }

    public void Come(int x, int y, Action fl = null)
    {
        follow = false;
        StartCoroutine(MoveTo(MapManager.Instance.GetMapNodeWorldPos(x, y, 9), fl));
    }

    public void Back(Action fl = null)
    {
        StartCoroutine(MoveTo(PlayerControl.Instance.transform.position, () =>
        {
            follow = true;
            if (fl != null)
            {
                fl();
            }
        }));
    }

    IEnumerator MoveTo(Vector3 to, Action fl)
    {
        isMoveing = true;
        Vector3 from = transform.position;
        float t = 0f;
        // t grows before the lerp, so the first frame already moves; the ratio may pass 1 on the
        // last frame, which Lerp clamps, and the line after the loop sets the exact target.
        while (t < moveTime)
        {
            t += Time.deltaTime;
            SetPos(Vector3.Lerp(from, to, t / moveTime));
            yield return null;
        }
        SetPos(to);
        isMoveing = false;
        if (fl != null)
        {
            fl();
        }
    }
}
