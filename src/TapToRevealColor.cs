/*
 * Reveals a renderer's colour by growing a white circle into an alpha mask from the tapped point.
 * Awake creates a transparent mask and binds it to the shared material's _FilTex. OnPointerDown
 * raycasts the tap to a texture coordinate and starts GrowFilledCircle, which fills a CPU-side
 * pixel array each frame. Update clears shouldApply, the coroutine sets it after Update, and
 * LateUpdate uploads at most once per frame. When a circle covers the whole mask, colorRevealed
 * fires and further taps are ignored.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

public class TapToRevealColor : MonoBehaviour, IInteractable
{
    public UnityEvent onClick;
    public UnityEvent colorRevealed;
    public Renderer targetRenderer;
    public int maskTextureSize = 128;
    public float growSpeed = 1;
    public ParticleBurst particleBurst;
    public float particleScaleMultiplier = 0.2f;

    private Texture2D maskTexture;
    private Color[] maskTexturePixels;
    private bool shouldApply;
    private bool revealFinished;

    // Use this for initialization
    void Awake()
    {
        // Alpha8 stores only alpha, and there is no mipmap chain.
        maskTexture = new Texture2D(maskTextureSize, maskTextureSize, TextureFormat.Alpha8, false );
        maskTexturePixels = new Color[maskTextureSize * maskTextureSize];
        maskTexture.SetPixels(maskTexturePixels);
        maskTexture.Apply();
        // Because this sets sharedMaterial, every renderer using that material shows this one
        // mask.
        targetRenderer.sharedMaterial.SetTexture("_FilTex", maskTexture);
    }

    private void Update()
    {
        shouldApply = false;
    }

    private void LateUpdate()
    {
        if( shouldApply )
        {
            maskTexture.Apply();
        }
    }

    public void OnPointerDown( InputManager.MyTouch touch )
    {
        if (revealFinished)
            return;

        Debug.Log("OnPointerDown(" + touch.position + ")");

        RaycastHit hit;
        Collider coll = GetComponent<Collider>();
        Ray ray = Camera.main.ScreenPointToRay(touch.position);
        // Each tap before the reveal finishes starts another circle; overlapping circles only add
        // white pixels.
        if ( coll.Raycast(ray, out hit, Mathf.Infinity ) )
        {
            StartCoroutine( GrowFilledCircle(hit.textureCoord ) );

            if( particleBurst != null )
            {
            }
        }
        // Fires for every tap before the reveal finishes, even when the ray misses the collider.
        onClick.Invoke();
    }

    public void OnPointerDrag( InputManager.MyTouch touch )
    {
    }

    public void OnPointerUp( InputManager.MyTouch touch )
    {
    }

    public void OnPointerUpAsButton( InputManager.MyTouch touch )
    {
    }

    private IEnumerator GrowFilledCircle( Vector2 normCoords )
    {
        // A coordinate of 1.0 would round to width, one past the last pixel; with 128 px it is
        // clamped from 128 to 127.
        int originX = Mathf.Min( Mathf.RoundToInt( normCoords.x * maskTexture.width ), maskTexture.width - 1 );
        int originY = Mathf.Min( Mathf.RoundToInt( normCoords.y * maskTexture.height ), maskTexture.height - 1 );

        float time = 0.0f;
        // Duration is in scaled seconds; growSpeed 2 gives 0.5 s.
        float duration = 1.0f/growSpeed;
        // The square's diagonal lets a circle from any corner cover the whole mask: for 128,
        // sqrt(32768) ≈ 181.
        int maxRadius = Mathf.RoundToInt( Mathf.Sqrt( ( maskTextureSize * maskTextureSize + maskTextureSize * maskTextureSize ) ) );
        while( time < duration )
        {
            int radius = Mathf.RoundToInt(Tween.QuadOut(time, 0, 1, duration) * maxRadius);
            FillCircle( originX, originY, radius );
            maskTexture.SetPixels( maskTexturePixels );
            shouldApply = true;
            time += Time.deltaTime;
            yield return null;
        }

        // A last fill at full radius covers the mask even if the final eased step fell short.
        FillCircle( originX, originY, maxRadius );
        maskTexture.SetPixels( maskTexturePixels );
        shouldApply = true;
        revealFinished = true;
        colorRevealed.Invoke();
    }


    /// <summary>
    /// Walks one quadrant of offsets (j, i) within radius and mirrors each into all four quadrants,
    /// skipping pixels outside the texture. Indexing is row by row (x + y * width), matching the
    /// SetPixels layout.
    /// </summary>
    private void FillCircle( int originX, int originY, int radius )
    {
        int width = maskTexture.width;
        int height = maskTexture.height;
        int rSquared = radius * radius;
        for( int i = 0; i <= radius; i++ )
        {
            for( int j = 0; j <= radius; j++ )
            {
                int x, y;
                // For radius 2, (2, 0) and (1, 1) are inside, but (2, 1) is not, since 5 > 4.
                if( j * j + i * i <= rSquared )
                {
                    x = originX + j;
                    if( x < width )
                    {
                        y = originY + i;
                        if( y < height )
                            maskTexturePixels[ x + y * width ] = Color.white;
                        y = originY - i;
                        if( y >= 0 )
                            maskTexturePixels[ x + y * width ] = Color.white;
                    }
                    x = originX - j;
                    if( x >= 0 )
                    {
                        y = originY + i;
                        if( y < height )
                            maskTexturePixels[ x + y * width ] = Color.white;
                        y = originY - i;
                        if( y >= 0 )
                            maskTexturePixels[ x + y * width ] = Color.white;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uploads immediately instead of through shouldApply; it neither sets revealFinished nor fires
    /// colorRevealed.
    /// </summary>
    public void RevealAllInstantly()
    {
        for( int i = 0; i < maskTexturePixels.Length; i++ )
        {
            maskTexturePixels[ i ] = Color.white;
        }
        maskTexture.SetPixels( maskTexturePixels );
        maskTexture.Apply();
    }
}
