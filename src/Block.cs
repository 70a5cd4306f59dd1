/*
 * Holds one tile's two flags, whether it can be painted (Moveable) and whether it has been
 * painted, and keeps its material and depth in step through the property setters. Start counts
 * paintable tiles into GameManager.splatCount and registers the others in whiteBlock; TrySplat
 * paints a tile once, lowers the count and turns off its collider. Odin buttons let both flags be
 * flipped in the inspector.
 */
using UnityEngine;
using ZALVALIX;
using Sirenix.OdinInspector;

public class Block : MonoBehaviour
{

    [SerializeField, ZALVALIX.ReadOnly]
    bool _splat = false;


    bool isSplatable => state == State.Moveable;

    public bool splat
    {
        get => _splat;
        set
        {
            _splat = value;

            OnSplatChanged();
        }
    }

    [ZALVALIX.ReadOnly]
    [SerializeField]
    State _state = State.Unmoveable;

    public State state
    {
        get => _state;
        set
        {
            _state = value;

            OnStateChanged();
        }
    }

    MeshRenderer _meshRenderer;

    public MeshRenderer meshRenderer
    {
        get
        {
            if (_meshRenderer == null)
            {
                _meshRenderer = GetComponent<MeshRenderer>();
            }

            return _meshRenderer;
        }
    }

    void Start()
    {
        if (!Application.isPlaying) return;

        splat = false;
        // Self-assignment runs the setter so the serialized state applies its material and z
        // position on load.
        state = state;

        if (state == State.Moveable) GameManager.instance.splatCount++;
        else
        {
            GameManager.instance.whiteBlock.Add(this);
        }
    }

    void OnStateChanged()
    {
        switch (state)
        {
            case State.Moveable:
                {
                    meshRenderer.material = GameConfig.instance.data.moveableMat;
                    transform.position = transform.position.set(z : 1);
                    break;
                }

            case State.Unmoveable:
                {
                    meshRenderer.material = GameConfig.instance.data.unmoveableMat;
                    transform.position = transform.position.set(z : 0);
                    break;
                }

        }

        // Reapplies splat so a painted Moveable tile keeps the splat material instead of the plain
        // one just set.
        splat = splat;
    }

    void OnSplatChanged()
    {
        meshRenderer.material = splat && state == State.Moveable ? GameConfig.instance.data.splatMaterial :
        state == State.Moveable ? GameConfig.instance.data.moveableMat :
        GameConfig.instance.data.unmoveableMat;
    }

    [Button]
    void SwitchState()
    {
        state = state == State.Moveable ? State.Unmoveable : State.Moveable;
    }

    [Button, ShowIf("isSplatable", true)]
    void SwitchSplat()
    {
        splat = !splat;

        // Only in play mode: painting lowers the remaining count, unpainting raises it.
        if (Application.isPlaying) GameManager.instance.splatCount += splat ? -1 : 1;
    }

    public void TrySplat()
    {
        if (state == State.Moveable && !splat)
        {
            splat = true;

            GameManager.instance.splatCount--;

            // The disabled collider keeps later overlap probes and raycasts from finding this tile
            // again.
            GetComponent<BoxCollider>().enabled = false;

            if (Audio.soundEffect.isPlaying) return;

            Audio.Play(AudioList.Splat, 1f);
        }
    }

    [System.Serializable]
    public enum State
    {
        Unmoveable,
        Moveable
    }
}
