using UnityEngine;

// Control the border of the track with two loops, left and right:
// generation of the mesh according to the size and radius values,
// and rotation of the object to turn it
[RequireComponent(typeof (MeshRenderer))]
[RequireComponent(typeof (MeshFilter))]
public class TrackBorder : MonoBehaviour
{
	// The mesh data of the border.
	Vector3[] positions;
	Vector3[] normals;
	Vector2[] texcoords;
	int[] indices;

	// Default values, matched to the track
	// and to the wheel it lies on
    public int   divCount        =     5;		// Subdivisions over the half circle of a border's cross section
	// not used by the mesh, which places the borders 15.544 units to each side
	public float width           =14.119f;  	// Half the width of the track, as in Track
	public float wheelRadius     = 590.0f;  	// Radius of the wheel
	public int   totalSegments   = 110;  	// Number of divisions when cylindrically subdividing
    public int   visibleSegments =  16;		// To improve performance only have this total borders rendered.
	public float size            =  1.6f;
	public float texRepeat       =  4f;

	// The angle after which the border pattern repeats,
	// and the border's current rotation about x
	float textureArc = 0;		// In degrees
	float pitch = 0;			// In degrees

	Transform trans;

	void Awake()
	{
		// With the defaults this is 4 * 360 / 110, about 13.09 degrees, which is how far the
		// border turns before its pattern repeats.
		textureArc = texRepeat * 360.0f / totalSegments;

		int vertsPerDivGroup = divCount + 1;
		// The number of vertices of a single border
		int divSize = vertsPerDivGroup * (visibleSegments + 1);
		// The number of vertices allocated for the mesh,
		// for both the left and the right border
		int n = 2 * divSize;

		// Base positions for a single deformed cylindrical slice
		// for both a left and right border.
		Vector3[] basePos = new Vector3[vertsPerDivGroup];
		// Base surface normals for a single deformed cylindrical slice
		// for both a left and right border
		Vector3[] baseNorm = new Vector3[vertsPerDivGroup];
		// No need for a second set of texture coordinates
		Vector2[] baseUV = new Vector2[vertsPerDivGroup];

		int i;
		for (i = 0; i < vertsPerDivGroup; ++i)
		{
			float t = (float) i / (vertsPerDivGroup - 1);
			// Goes from pi to 0, tracing a half circle of radius size, moved down by wheelRadius
			// so it sits on the wheel's rim.
			float f = Mathf.PI * (1 - t);

			basePos[i] = new Vector3(size * Mathf.Cos(f), size * Mathf.Sin(f) - wheelRadius, 0);
			baseNorm[i] = new Vector3(Mathf.Cos(f), Mathf.Sin(f), 0);
			baseNorm[i].Normalize();
			baseUV[i] = new Vector2(t, 0);
		}

		// From these cylinder slices we make the whole loop,
		// doing all the subdivisions,
		// transformations and left and right deformations.
		// (Two loops left and right).
		
		// Allocate space for the positions and normals
		positions = new Vector3[n];
		normals = new Vector3[n];
		texcoords = new Vector2[n];

		int j = 0;
		// Loop around the mesh...
		while (j < divSize)
		{
			// Work out the mesh loop index
			int div = j/vertsPerDivGroup - 1;
			// Determine the angle to tilt towards the centre by considering,
			// the number of segments in the whole wheel
			// and the number of segments it takes to get to the current track index.
			float theta = -360.0f * div / totalSegments;
			
			// Transform positions and normal orientation
			Matrix4x4 m = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(theta, 0, 0), Vector3.one);

			// Texture coordinate along the border
			float v = div/ texRepeat;
			// For all the sub divisions of the border...
			for (i = 0; i < vertsPerDivGroup; ++i)
			{
				// Transform the positions and normals of the cylindrical slices.
				positions[j + i] = m.MultiplyPoint3x4(basePos[i]);
				normals[j + i] = m.MultiplyVector(baseNorm[i]);
				texcoords[j + i].x = baseUV[i].x;
				texcoords[j + i].y = v;

				// Copy it to the right border.
				positions[j + i + divSize] = positions[j + i];
				normals[j + i + divSize] = normals[j + i];
				texcoords[j + i + divSize] = texcoords[j + i];
				// Move the left and right apart,
				// and push the border rings wide,
				// so the hamster runs between the borders.
				positions[j+i].x -= 15.544f;
				// Both borders are moved 15.544 units to each side of centre.
				positions[j+i + divSize].x += 15.544f;
			}
			// Step forward in our new loop by a ring
			j += vertsPerDivGroup;
		}

		// Allocate space to store indexing information,
		// to define triangles with.
		indices = new int[divCount * visibleSegments * 6 * 2];

		int k = 0;
		// For both left and right borders.
		for (j = 0; j < 2; ++j) {
			int borderStart = j * divSize;
			// Trace all the border hoops for the given border,
			// left to right or right to left.
			for (i = 0; i < divSize - vertsPerDivGroup; i += vertsPerDivGroup) {
				// Trace out extra divisions for the border hoop
				int q = i + vertsPerDivGroup;
				for (int p = borderStart; p < borderStart + vertsPerDivGroup - 1; ++p) {
					// p already contains the border's offset, so adding i and q gives vertex
					// indices within that border.
					indices[k++] = i + p;
					indices[k++] = q + p + 1;
					indices[k++] = i + p + 1;
					indices[k++] = i + p;
					indices[k++] = q + p;
					indices[k++] = q + p + 1;
				}
			}
		}

		// Initialize a new mesh filter
		if (GetComponent<MeshFilter>().sharedMesh == null)
			GetComponent<MeshFilter>().sharedMesh = new Mesh();
		Mesh mesh = GetComponent<MeshFilter>().sharedMesh;
		mesh.Clear();
		// Associate this mesh generation with the mesh filter
		mesh.vertices = positions;
		mesh.normals = normals;
		mesh.triangles = indices;
		mesh.uv = texcoords;
		mesh.RecalculateBounds();
		// This replaces the normals set above with ones computed from the triangles.
		mesh.RecalculateNormals();
	}

	// At game start up, get the trans form component link
	// so we don't have to do multiple queries.
	// Ensure the border starts off at an angle of zero.
	void Start()
	{
		trans = transform;
		pitch = 0;
	}

	// Set the pitch to make the border turn around
	// as the hamster runs forwards, so it looks like the border is actually moving
	public void Advance(float angle) {
		// Kept below one pattern repeat, so the rotation jumps back to a position that looks the
		// same and does not grow without limit.
		pitch = (pitch + angle) % textureArc;
	}

	// Refresh the mesh definitions on restart,
	// such as for player death or game replay requests and the like
	public void Reset() {
		// Rebuilds the mesh only; pitch is left as it is.
		Awake ();
	}
	
	// The refresh function that turns the border each frame,
	// applying the angle that Advance has set.
	void Update()
	{
		// The whole object is turned about x, so the border rings appear to roll forward.
		trans.rotation = Quaternion.Euler(new Vector3(pitch,0,0));
	}
}
