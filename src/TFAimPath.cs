/*
 * Predicts a launch arc and draws it as marching particle dots. Setup integrates the flight under
 * gravity into samples, and Update loops a phase so the dots slide along those samples. Visible
 * drives a fade that ends by deactivating the object. The object itself follows the camera's x and
 * y at z 1.
 */
using UnityEngine;

public class TFAimPath : MonoBehaviour {
	
	int numPoints = 10;
	public float deltaTime = 0.1f;
	public float sampleDelta = 0.01f;
	public Vector2[] samples;
	public Vector3[] debugPoints = new Vector3[100];
	
	int showPoints = 10;
	[System.NonSerialized]
	public float anim = 0.5f;
	public float animSpeed = 0.25f;
	[System.NonSerialized]
	public float alpha = 0.5f;
	public float fadeDuration = 1.0f;
	public float lifeTimeFadeOutDuration = 1.0f;
	public float lifeTimeFadeInDuration = 0.1f;
	public float particleSize = 1f;
	public bool scaleLifeTime = false;
	public float heightOffset = 0f;
	private ParticleSystem.Particle[] points;
	Camera cam;
	
	public int NumPoints
	{
		set
		{
			numPoints = value;
			// The number of dots that fit in the sampled span: value 50, sampleDelta 0.01 and
			// deltaTime 0.1 give 5. After Setup the two deltas match, so it equals value. The
			// array only grows.
			showPoints = Mathf.FloorToInt(value * sampleDelta / deltaTime);
			if(points.Length < showPoints)
			{
				points = new ParticleSystem.Particle[showPoints];
				for(int i = 0; i < showPoints; ++i)
				{
					points[i].color= new Color(1.0f, 1.0f, 1.0f);
					points[i].size = particleSize;
					points[i].startLifetime = 1f;
				}
			}
		}
		get
		{
			return numPoints;
		}
	}
	
	void Awake () {
		points = new ParticleSystem.Particle[numPoints];
		
		float length = 10f / (numPoints-1);		
		for(int i=0;i<numPoints;i++)
		{
			float pos = i  * length;
			points[i].position = new Vector3(pos,0.0f,0.0f);
			points[i].color= new Color(1.0f, 1.0f, 1.0f);
			points[i].size = particleSize;
			points[i].startLifetime = 1f;
		}
		
		particleSystem.SetParticles(points,points.Length);
		
	}
	
	float speed;
	
	void Start()
	{
		cam = UtilsMonoSceneSingleton<TFGameMgr>.Instance.currentGameCamera;
	}
	
	// Update is called once per frame
	void Update () {
		
		if(samples != null && samples.Length>0)
		{
			UpdateFade(Time.deltaTime);
			
			anim += Time.deltaTime * animSpeed;
			anim -= Mathf.Floor(anim);
			
			UpdateParticles();
		}	
		
		if(cam != null)
		{
			this.transform.position = new Vector3(cam.transform.position.x,cam.transform.position.y,1f);
		}		
	}
	
	
	public void Setup(Vector3 pos, float angle, float speed)
	{
		this.speed = speed;

		samples = new Vector2[numPoints];
		
		float startHeight = pos.y;
		
		// Setup takes radians but Euler angles need degrees: π/2 becomes 90, which points straight
		// up.
		angle = angle * 180 / Mathf.PI;
		
		Quaternion rotation = new Quaternion();
		rotation.eulerAngles = new Vector3(0,0,angle);
		
		Vector3 vel = new Vector3(speed,0,0);
		
		vel = rotation*vel;
		
		for(int i = 0; i < numPoints; ++i)
		{			
			samples[i] = pos;
			
			pos += vel*deltaTime;
			vel += Physics.gravity*deltaTime;
			// Stops once the arc falls below its launch height, trimming the unused entries.
			if (pos.y < startHeight)
			{
				System.Array.Resize(ref samples, i + 1);
				break;
			}
		}
		
		// Stores the sample spacing so UpdateParticles can turn a time into a sample index.
		sampleDelta = deltaTime;
		
		if(enabled)
		if(points != null && points.Length > 0)
		{
			UpdateParticles();
		}
	
	}
	
	public void OnEnable()
	{
		// speed is 0 until Setup runs, so no dots are built before then.
		if(speed != 0)
			UpdateParticles();
	}
	public void UpdateParticles()
	{
		if(alpha == 0)
		{
			particleSystem.SetParticles(points,0);
			return;
		}
		
		byte alpha1 = (byte)(255*alpha);
		
		float distTravelled = deltaTime * anim;
		
		float z = transform.position.z;
		
		float fadeInDist = lifeTimeFadeInDuration;
		float fadeOutDist = lifeTimeFadeOutDuration;
		
		float totalDuration = numPoints*sampleDelta;
		
		float fadeDistSum = (fadeInDist+fadeOutDist);
		float scaleFactor = totalDuration / fadeDistSum;
		// Shrinks both fade spans in proportion when together they exceed the path: totalDuration
		// 1 with fades of 1 and 1 gives 0.5 each.
		if(scaleFactor < 1)
		{
			fadeInDist *= scaleFactor;
			fadeOutDist *= scaleFactor;
		}
		
		int j;
		for(j = 0; j < showPoints-1;j++)
		{
			// Dot j lies at time deltaTime·(j+anim). With both deltas at 0.1, anim 0.5 and j 2, t
			// is 0.25 and index is 2.5, halfway between samples 2 and 3.
			float t = deltaTime * j + distTravelled;
			float index = t / sampleDelta;
			int i0 = Mathf.FloorToInt(index);
			float w1 = index - i0;
			
			// Stops before running past the last sample, and j is then the count given to
			// SetParticles.
			if(i0+1 >= samples.Length)
				break;
			
			Vector3 pos = Vector2.Lerp(samples[i0], samples[i0+1], w1);
			pos.z = z;
			pos.y += heightOffset;

			points[j].position = pos;
			
			if(scaleLifeTime)
			{
				// use (lifeTimeFadeInDuration*scaleFactor) and (lifeTimeFadeOutDuration*scaleFactor) to calculate scale factor for the fade
				
				float lifeTime;
				
				// Lifetime rises from 0 to 0.25 over the fade-in, from 0.25 to 0.75 through the
				// middle, and drops from 0.25 to 0 over the fade-out.
				if(t < fadeInDist)
				{
					lifeTime = 0.25f * t / fadeInDist;	
				}
				else if (totalDuration - t < fadeOutDist)
				{
					lifeTime = 0.25f * (totalDuration - t) / fadeOutDist;
				}
				else
				{
					float lifeTimeDist = t - fadeInDist;	
					float remainingDist = totalDuration - fadeInDist - fadeOutDist;
					lifeTime = 0.25f + 0.5f * lifeTimeDist / remainingDist;
				}
				
				points[j].lifetime = lifeTime;
			}
			else
			{
				// Lifetime falls along the trail: with 10 dots, j 0 and anim 0 give 1, while j 8
				// and anim 0.5 give about 0.06.
				points[j].lifetime=1 - (j+anim)/(showPoints-1f);
			}
			
			Color32 col = points[j].color;
			col.a = alpha1;
			points[j].color = col;
			
			points[j].size = particleSize;
			
			if(j < debugPoints.Length)
				debugPoints[j] = pos;
		}
		
		particleSystem.SetParticles(points,j);
	}
	
	bool visible;
	
	public bool Visible
	{
		set
		{
			gameObject.active = true;
			visible = value;
			UpdateFade(0);
			UpdateParticles();
		}
		get
		{
			return visible;
		}
		
	}
	
	void UpdateFade(float delta)
	{
		if(visible)
		{
			alpha += delta/fadeDuration;
			if(alpha > 1) alpha = 1;
		}
		else
		{
			alpha -= delta/fadeDuration;
			if(alpha < 0) 
			{
				alpha = 0;
				// Once fully faded out, the object deactivates until Visible is set again.
				gameObject.active = false;
			}
		}
	}
	
}
