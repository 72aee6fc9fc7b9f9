/*
 * Builds a four-vertex quad mesh on its GameObject and keeps it up to date, adding a MeshFilter
 * and MeshRenderer when they are absent. Awake allocates the vertex and index arrays and links the
 * mesh, so UpdateVerts and the Depth setter need Awake to have run first. The size, anchor and
 * depth setters rebuild only when their value changes. UpdateVerts rewrites positions, colours,
 * the triangle strip and the bounds, while UpdateColors touches only the vertex colours. Depth is
 * stored only in the bounds' z and never moves a vertex.
 */
using UnityEngine;
using System;

[ExecuteInEditMode()]
public class TDQuad:MonoBehaviour
{
	public enum Anchors {Center, Top, Left, Bottom, Right, TopLeft, TopRight, BotLeft, BotRight, Custom};
	/// <summary>
	/// Entries follow the order of Anchors and give a fraction of the size measured from the quad's
	/// top-left corner, with x growing rightward and y growing downward. Custom has no entry.
	/// </summary>
	private Vector2[] anchors = {new Vector2(0.5f, 0.5f),
	                 new Vector2(0.5f, 0),
	                 new Vector2(0.0f, 0.5f),
	                 new Vector2(0.5f, 1.0f),
	                 new Vector2(1, 0.5f),
				     new Vector2(0, 0),
			         new Vector2(1, 0),
		             new Vector2(0, 1),
		    	     new Vector2(1, 1)};
    [Serializable]
    public class QuadColors
    {
        public enum Types {SingleColor, VerticalGradient, HorizontalGradient, FourColors};
        public Types shadingType;
        public Color[] colors;
        public QuadColors()
        {
            colors = new Color[4];
            for(int i = 0; i < 4; i++)
                colors[i] = Color.white;
        }
        public QuadColors(Color col)
        {
            colors = new Color[4];
            for(int i = 0; i < 4; i++)
                colors[i] = col;
        }
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            return Equals(obj as QuadColors);
        }
        public void SetColor(Color c)
        {
            for(int i = 0; i < colors.Length; i++)
                colors[i] = c;
        }
        /// <summary>
        /// Compares the shading type and all four colours, reading indices 0 to 3 of both arrays,
        /// so each array must hold at least four entries.
        /// </summary>
        public bool Equals(QuadColors c)
        {
            if (c == null) return false;
            return shadingType == c.shadingType
                && colors[0] == c.colors[0]
                && colors[1] == c.colors[1]
                && colors[2] == c.colors[2]
                && colors[3] == c.colors[3];
        }
        public override int GetHashCode()
        {
            // Hashes the same fields that Equals compares, so equal objects get equal hashes.
            return (int)shadingType ^ colors[0].GetHashCode() ^ colors[1].GetHashCode() ^ colors[2].GetHashCode() ^ colors[3].GetHashCode();
        }
    }
	
	[SerializeField]
    [HideInInspector]
    protected Vector2 anchorVector = new Vector2(0.5f, 0.5f);
	[ExposeProperty]
    public Anchors Anchor
    {
        get
        {
            // Matches the stored vector against the table by exact comparison, and any vector not
            // in the table reads as Custom.
            for(int i = 0; i < anchors.Length; i++)
            {
                if(anchorVector == anchors[i])
                    return (Anchors)i;
            }
            return Anchors.Custom;
        }
        set
        {
            // Custom falls outside the table, so assigning it leaves the vector unchanged.
            if((int)value < anchors.Length)
                AnchorVector = anchors[(int)value];
        }
    }
    [ExposeProperty]
    public Vector2 AnchorVector
    {
        get { return anchorVector; }
        set
        {
            if(value != anchorVector)
            {
                anchorVector = value;
                UpdateVerts();
            }
        }
    }
    [NonSerialized]
    protected Mesh mesh;
    [NonSerialized]
    protected int[] indices;
    [NonSerialized]
    protected Vector3[] vertices;
    [NonSerialized]
    protected Bounds bounds;
    [NonSerialized]
    protected bool Started;
    [NonSerialized]
    protected MeshRenderer meshRenderer;
    [HideInInspector]
    [SerializeField]
    private QuadColors colors = new QuadColors();
    [ExposeProperty(customEditor = "editColors")]
    public QuadColors Colors
    {
        get { return colors; }
        set
        {
            // QuadColors defines no == operator, so this is a reference test. Assigning back the
            // instance already held does nothing. Any other instance is copied field by field into
            // the held object, which this quad keeps, so the value passed in must carry four
            // colours.
            if(value != colors)
            {
                colors.shadingType = value.shadingType;
                colors.colors[0] = value.colors[0];
                colors.colors[1] = value.colors[1];
                colors.colors[2] = value.colors[2];
                colors.colors[3] = value.colors[3];
                UpdateColors();
            }
        }
    }
    public Color Color
    {
        // Returns only the top-left corner, which differs from the other corners once a gradient
        // or four colours are set.
        get { return colors.colors[0]; }
        set
        {
            if(colors.colors[0] != value || colors.colors[1] != value
                || colors.colors[2] != value || colors.colors[3] != value)
            {
                for(int i = 0; i < 4; i++)
                    colors.colors[i] = value;
                UpdateColors();
            }
        }
    }
    [HideInInspector]
    [SerializeField]
    protected Vector2 size = new Vector2(1.0f, 1.0f);
	/// <summary>
	/// Shared by every quad. The bounds take depth * 20 * 0.5 as both centre z and half-depth, so
	/// Depth 1 gives bounds from z 0 to z 20.
	/// </summary>
	protected static float depthScale = 20.0f;
    [HideInInspector]
    [SerializeField]
    protected float depth = 0.0f;
    [ExposeProperty]
    public float Depth
    {
        get { return depth; }
        set
        {
            if(depth != value)
            {
                depth = value;
                // Negative depths are clamped to zero.
                if(depth < 0)
                    depth = 0;
                float depthness =  depth * depthScale * 0.5f;
                bounds.center = new Vector3(bounds.center.x, bounds.center.y, depthness);
                float x = bounds.extents.x;
                float y = bounds.extents.y;
                // Zero x or y extents are raised to 0.0001, so the bounds never have zero width in
                // x or y.
                if(x == 0) x = 0.0001f;
                if(y == 0) y = 0.0001f;
                bounds.extents = new Vector3(x, y, depthness);
                mesh.bounds = bounds;
            }
        }
    }
    public virtual void Awake()
    {
        vertices = new Vector3[4];
        indices = new int[] {0, 1, 2, 3};
        SetupLinkToMesh();
    }
    
    protected void SetupLinkToMesh()
    {
        // A mesh that already exists is kept, so a second call relinks it instead of replacing it.
        if(!mesh)
        {
            mesh = new Mesh();
        }
        
        MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
        if(!meshFilter)
        {
            // Adds the component and then fetches it again, so meshFilter is set before it is
            // used.
            gameObject.AddComponent<MeshFilter>();
            meshFilter = gameObject.GetComponent<MeshFilter>();
        }
        meshFilter.mesh = mesh;
        meshFilter.hideFlags = HideFlags.None;
        
        meshRenderer = gameObject.GetComponent<MeshRenderer>();
        if(meshRenderer == null)
        {
            Debug.Log("Add mesh " + name);
            gameObject.AddComponent<MeshRenderer>();
            meshRenderer = gameObject.GetComponent<MeshRenderer>();
        }
        meshRenderer.hideFlags = HideFlags.None;
        // The renderer's visibility follows this component's enabled state.
        meshRenderer.enabled = enabled;

        // Builds the geometry at once, so the mesh holds valid data before Start runs.
        UpdateVerts();
    }
    
    [ExposeProperty]
    public Vector2 Size
    {
        get { return size; }
        set
        {
            if(value != size)
            {
                size = value;
                UpdateVerts();
            }
        }
    }
    
    /// <summary>
    /// Gives a Vector3 view of size. The getter returns z as 0, and the setter drops z when it
    /// converts to Vector2.
    /// </summary>
    public Vector3 PlayMakerSize
    {
        get { return size; }
        set
        {
            if((Vector2)value != size)
            {
                size = value;
                UpdateVerts();
            }
        }
    }
    
    public float SizeX
    {
        get { return size.x; }
        set
        {
            if(size.x != value)
            {
                size.x = value;
                UpdateVerts();
            }
        }
    }
    public float SizeY
    {
        get { return size.y; }
        set
        {
            if(size.y != value)
            {
                size.y = value;
                UpdateVerts();
            }
        }
    }
    public virtual Vector2 DefaultSize
    {
        get { return Vector2.one; }
    }
    /// <summary>
    /// In this class it reads and writes the same size as Size. Subclasses may override it.
    /// </summary>
    public virtual Vector2 WorldSize
    {
        get { return size; }
        set
        {
            if(size != value)
            {
                size = value;
                UpdateVerts();
            }
        }
    }
    public void OnEnable()
    {
        EnableRenderer(true);
    }
    protected virtual void EnableRenderer(bool enabled)
    {
        if(meshRenderer)
            meshRenderer.enabled = enabled;
    }
    void OnDisable()
    {
        // Hides the renderer without destroying it, and OnEnable shows it again.
        if(meshRenderer)
            meshRenderer.enabled = false;
    }
    public virtual void Start()
    {
        UpdateVerts();
        Started = true;
    }
    public virtual void UpdateAfterEdit()
    {
        UpdateVerts();
    }
    public virtual void UpdateVerts()
    {
        // Turns the anchor fraction into the offset of the top-left corner. x is negated because
        // the quad extends rightward from that corner, and y stays positive because it extends
        // downward. For anchor (0.5, 0.5) and size (2, 2), the corners are (-1, 1), (1, 1), (-1,
        // -1) and (1, -1), all at z 1.
        Vector3 center = anchorVector;
        center.z = 1;
        center.x *= -size.x;
        center.y *= size.y;
        
        Vector3 right = new Vector3(size.x, 0, 0);
        Vector3 down = new Vector3(0, -size.y, 0);
        
        // The vertex order is top-left, top-right, bottom-left, bottom-right. With the strip 0, 1,
        // 2, 3 this forms the two triangles of the rectangle.
        vertices[0] = center;
        vertices[1] = center + right;
        vertices[2] = center + down;
        vertices[3] = center + down + right;
        
        mesh.vertices = vertices;
        // Colour i goes to vertex i, so colours[0] is the top-left corner and colours[3] the
        // bottom-right.
        mesh.colors = colors.colors;
        mesh.SetTriangleStrip(indices, 0);
        
        // down.y is negative, so it is negated to give a positive y extent here.
        bounds.extents = new Vector3(right.x / 2, -down.y / 2, depth * depthScale * 0.5f);
        // The centre is the midpoint of the diagonal corners 0 and 3. Its z uses the same depth
        // formula as the Depth setter.
        bounds.center = new Vector3((vertices[3].x + vertices[0].x) / 2, (vertices[3].y + vertices[0].y) / 2, depth * depthScale * 0.5f);
        
        mesh.bounds = bounds;
    }
    public virtual void UpdateColors()
    {
        // Skips the update when there is no mesh or when the mesh's vertex count differs from the
        // four colours.
        if(mesh && mesh.vertices.Length == colors.colors.Length)
            mesh.colors = colors.colors;
    }
}
