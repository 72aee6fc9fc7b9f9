/*
 * Drives the bike through a grid of automated runs: one axis varies the rev level and the other
 * varies an offset added to one chosen tuning parameter. Each run records speed, slip, motor and
 * acceleration samples. StartSimulation loads base values from setParams, clears old runs and asks
 * the game manager to start. AddNewRun advances the grid, and SetUpRun writes every parameter into
 * the bike, game manager and ramp before starting a run at an altered time scale. Init must run
 * before any run so StartingOffset has captured positions to shift.
 */
using UnityEngine;
using System;
using System.Collections;

public class TFSimulation : MonoBehaviour {

    /// <summary>
    /// Indices into each Sample's variable array; NumValues only sizes the arrays.
    /// </summary>
    public enum Variables {
        Slip,
        Speed,
        Acceleration,
        Motor,
        Brake,
        VerticalSpeed,
        HorizontalSpeed,
        NumValues
    };
    
    /// <summary>
    /// Tunable values read by GetParameterValue and written by SetParameter; NumEntries only sizes
    /// arrays.
    /// </summary>
    public enum Parameters {
        StartingOffset,
        MotorMax,
        AirDrag,
        WheelGrip,
        WheelGripRange,
        WheelDrift,
        WheelDriftSlope,
        RevBellWidth,
        RevBellPower,
        PerfectRevs,
        MaxSpeedDampenRate,
        MaxSpeed,
        MinSpeed,
        MotorForceFactor,
        MotorPerformancePeak,
        FrictionDrag,
        BoostForce,
        BoostTorque,
        BoostDuration,
        RampHeight,
        BrakeForceFactor,
        BrakeMax,
        Weight,
        NumEntries
    };

    /// <summary>
    /// Serializable so base values can be edited in the Inspector through setParams.
    /// </summary>
    [Serializable]
    public class SetParamPair
    {
        public Parameters param;
        public float paramValue;
    };

    /// <summary>
    /// Base value per parameter; StartSimulation fills only the entries listed in setParams, and
    /// the others stay 0.
    /// </summary>
    private float [] paramaterOriginalValues = new float[(int)Parameters.NumEntries];

    /// <summary>
    /// Range of the offset added to the swept parameter across dimension 2.
    /// </summary>
    public float minParameterValue;
    public float maxParameterValue;

    public TFRampAdjust rampAdjust;

    /// <summary>
    /// The parameter that receives each run's offset in SetUpRun.
    /// </summary>
    public Parameters parameter;

    /// <summary>
    /// Grid position of the current run: dimension 1 picks revs and dimension 2 the parameter
    /// offset; -1 means no row has started.
    /// </summary>
    private int runDimension1 = -1;
    private int runDimension2;

    public Run currentRun;

    /// <summary>
    /// One test run, holding its rev level, parameter offset, recorded samples and graph.
    /// </summary>
    public class Run
    {
        public float revs;
        public float parameter;
        public LineRenderer lineRenderer;
        public Graph graph;

        public ArrayList samples = new ArrayList();

        public Run()
        {

        }
        public void Start(float revs)
        {
            this.revs = revs;
        }

        /// <summary>
        /// One recorded frame, with one value per Variables entry.
        /// </summary>
        public class Sample {
            public Sample(float time, Vector3 position, float slip, float speed, float motor){
                this.time = time;
                this.position = position;
                // Brake, VerticalSpeed and HorizontalSpeed stay 0 here.
                this.variable[(int)Variables.Motor] = motor;
                this.variable[(int)Variables.Speed] = speed;
                this.variable[(int)Variables.Slip] = slip;
                this.variable[(int)Variables.Acceleration] = 0.0f;
            }
            
            public float time;
            public Vector3 position;
            public float[] variable = new float[(int)Variables.NumValues];
        }

        /// <summary>
        /// Set for replays; AddNewRun then replays the run once instead of advancing the grid, and
        /// SetUpRun uses replaySpeed.
        /// </summary>
        public bool readOnly;
        public bool changed = true;

        /// <summary>
        /// Acceleration is the speed change over the time since the previous sample, e.g. speed 10
        /// to 12 over 0.5 s gives 4; the first sample keeps 0.
        /// </summary>
        public Sample Add(float time, Vector3 pos, Quaternion rotation, float slip,float speed, float motor){
            Sample s = new Sample(time,pos,slip,speed, motor);
            if(samples.Count > 0) {
                float delta = speed - ((Sample)samples[samples.Count-1]).variable[(int)Variables.Speed];
                float deltaTime = time - ((Sample)samples[samples.Count-1]).time;
                s.variable[(int)Variables.Acceleration] = delta/deltaTime;
            }
            samples.Add(s);
            changed = true;
            return s;
        }
    };
    
    public int firstRun1;
    public int lastRun1;
    public int firstRun2;
    public int lastRun2;

    /// <summary>
    /// Discards all samples and destroys every graph's GameObjects before the new sweep, then sets
    /// doSimulation and asks the game manager to continue.
    /// </summary>
    public void StartSimulation() {
        foreach (SetParamPair pair in setParams) {
            this.paramaterOriginalValues[(int)pair.param] = pair.paramValue;
        }

        runDimension1 = -1;
        // Starting dimension 2 at its count makes the first AddNewRun roll over into row 0.
        runDimension2 = numRunsDimension2;

        foreach (ArrayList arrayList in runs) {
            foreach (Run r in arrayList) {
                r.graph.RemoveLinesFromScene();
                if (r.lineRenderer) {
                    GameObject.Destroy(r.lineRenderer.gameObject);
                }
                r.lineRenderer = null;
            }
            arrayList.Clear();
        }
        runs.Clear();
        currentRun = null;

        gameManager.doSimulation = true;
        gameManager.DoAnotherSimulationIfSimulating();
    }

    /// <summary>
    /// Marks the run read-only so AddNewRun plays it once and SetUpRun uses replaySpeed.
    /// </summary>
    public void ReplaySimulation(Run run) {
        run.readOnly = true;
        currentRun = run;
        gameManager.doSimulation = true;
        gameManager.DoAnotherSimulationIfSimulating();

    }
        
    public CarControl bike;
    
    public TFGameMgr gameManager;
    
    public ArrayList runs = new ArrayList();

    // parameters for setting up each run.
    public int numRunsDimension1 = 5;
    public int numRunsDimension2 = 5;
    
    /// <summary>
    /// Time.timeScale for new runs and for replays.
    /// </summary>
    public float simulateSpeed = 30;
    public float replaySpeed = 1;

    public float simulateStartOffset = -10.0f;
    public float simulateEndOffset = -10.0f;

    public float minRevs = 0.1f;
    public float maxRevs = 1.0f;

    public Run lastReplay;

    /// <summary>
    /// Returns whether there is a run to perform. With a 5 by 5 grid, the first call after
    /// StartSimulation moves dimension 2 from 5 to 6, opens row 0 and resets it to 0, giving revs
    /// Lerp(0.1, 1.0, 0) = 0.1 and the minimum offset. The last column always takes
    /// maxParameterValue exactly, and after 25 runs dimension 1 reaches 5 and it returns false.
    /// </summary>
    public bool AddNewRun() {
        // A replay returns true once, remembered in lastReplay, and false on the next call so the
        // replay is not repeated.
        if ( currentRun != null && currentRun.readOnly ) {
            if ( lastReplay == currentRun ) {
                lastReplay = null;
                return false;
            }
            lastReplay = currentRun;
            return true;
        }
        runDimension2++;
        if ( runDimension2 >= numRunsDimension2) {
            runDimension1++;
            if( runDimension1 < numRunsDimension1 ) {
                runs.Add(new ArrayList());
                runDimension2 = 0;
            }
        }
        if ( runDimension1 < numRunsDimension1 ) {
            currentRun = new Run();
            ((ArrayList)runs[runDimension1]).Add(currentRun);
            currentRun.revs = Mathf.Lerp(minRevs, maxRevs, runDimension1 / (numRunsDimension1-1.0f));
            if( runDimension2 >= numRunsDimension2 -1 )
                currentRun.parameter = maxParameterValue;
            else
                currentRun.parameter = minParameterValue + ((maxParameterValue - minParameterValue) * runDimension2 / (numRunsDimension2-1));
            currentRun.graph = new Graph(runDimension1, runDimension1, this.transform);
            return true;
        }

        return false;
    }

    /// <summary>
    /// One LineRenderer GameObject per Variables entry, named from the variable and the two
    /// constructor numbers and parented to the given transform.
    /// </summary>
    public class Graph {
        public int runNumber;
        public int dim2;

        public Graph(int runNumber, int dim2, Transform parent) {
            this.runNumber = runNumber;
            this.dim2 = dim2;
            for (int i=0;i<(int)Variables.NumValues;i++){
                gO[i] = new GameObject( "Graph_" + ((Variables)i).ToString() + "_" + runNumber +"_" + dim2);
                gO[i].transform.parent = parent;
                lines[i] = gO[i].AddComponent(typeof(LineRenderer)) as LineRenderer;
                lines[i].SetWidth(0.1f,0.1f);
                lines[i].material = material;
            }
        }
        public Variables variable  =Variables.Motor;
        public LineRenderer [] lines = new LineRenderer[(int)Variables.NumValues];
        public GameObject [] gO = new GameObject[(int)Variables.NumValues];

        /// <summary>
        /// Lines are null afterwards, so Enable must not be called on this graph again.
        /// </summary>
        public void RemoveLinesFromScene() {
            for (int i=0;i<(int)Variables.NumValues;i++){
                GameObject.Destroy(gO[i]);
                gO[i] = null;
                lines[i] = null;
            }
        }

        private bool enabled;
        
        /// <summary>
        /// Touches the renderers only when the requested state differs from the stored one.
        /// </summary>
        public void Enable(bool enable) {
            if ( enabled != enable ) {
                enabled=enable;
                for (int i=0;i<(int)Variables.NumValues;i++){
                    lines[i].enabled = enabled;
                }
            }
        }

    };


    /// <summary>
    /// Reads the live value from the bike, game manager, ramp or rigidbody; StartingOffset reads 0,
    /// as does RampHeight when no rampAdjust is set.
    /// </summary>
    private float GetParameterValue(Parameters param) {
        switch (param) {
            case Parameters.MotorMax: return bike.motorMax;
            case Parameters.StartingOffset: return 0.0f;
            case Parameters.AirDrag: return bike.airDrag;
            case Parameters.WheelGrip: return bike.ForwardWheelFriction.grip;
            case Parameters.WheelGripRange: return bike.ForwardWheelFriction.gripRange;
            case Parameters.WheelDrift: return bike.ForwardWheelFriction.drift;
            case Parameters.WheelDriftSlope: return bike.ForwardWheelFriction.driftSlope;
            case Parameters.RevBellWidth: return gameManager.bellWidth;
            case Parameters.RevBellPower: return gameManager.bellPower;
            case Parameters.PerfectRevs: return gameManager.perfectRevs;
            case Parameters.MaxSpeedDampenRate: return gameManager.maxSpeedDampenRate;
            case Parameters.MaxSpeed: return gameManager.maxAccelSpeed;
            case Parameters.MinSpeed: return gameManager.minAccelSpeed;
            case Parameters.MotorForceFactor: return bike.motorForceFactor;
            case Parameters.MotorPerformancePeak: return  bike.motorPerformancePeak;
            case Parameters.FrictionDrag: return bike.frictionDrag;
            case Parameters.BoostForce: return gameManager.boostForce;
            case Parameters.BoostTorque: return gameManager.boostTorque;
            case Parameters.BoostDuration: return gameManager.boostDuration;
            case Parameters.RampHeight: 
                if ( rampAdjust )
                    return rampAdjust.Height;
                return 0.0f;
            case Parameters.BrakeForceFactor: return bike.brakeForceFactor;
            case Parameters.BrakeMax: return bike.brakeMax;
            case Parameters.Weight: Rigidbody r = bike.BikeRigidBody();
                return r.mass;
        };
        return 0.0f;
    }

    private static Material material = null;

    /// <summary>
    /// Writes a value to the same place GetParameterValue reads it from.
    /// </summary>
    private void SetParameter(Parameters p,float v) {
        switch (p) {
            // Moves each object in simulateOffsetObjects to the position Init recorded at the same
            // index, shifted by v along x, so it depends on Init and on list order.
            case Parameters.StartingOffset: int p2 = 0;
                foreach ( GameObject o in simulateOffsetObjects) {
                    Vector3 pos = simulateStartOffsets[p2];
                    pos.x += v;
                    o.transform.position = pos;
                    p2++;
                }
                break;
            case Parameters.MotorMax: bike.motorMax = v; break;
            case Parameters.AirDrag: bike.airDrag = v; break;
            case Parameters.WheelGrip: bike.ForwardWheelFriction.grip = v; break;
            case Parameters.WheelGripRange: bike.ForwardWheelFriction.gripRange = v; break;
            case Parameters.WheelDrift: bike.ForwardWheelFriction.drift = v; break;
            case Parameters.WheelDriftSlope: bike.ForwardWheelFriction.driftSlope = v; break;
            case Parameters.RevBellWidth: gameManager.bellWidth = v; break;
            case Parameters.RevBellPower: gameManager.bellPower =v; break;
            case Parameters.PerfectRevs: gameManager.perfectRevs = v; break;
            case Parameters.MaxSpeedDampenRate: gameManager.maxSpeedDampenRate = v; break;
            case Parameters.MaxSpeed: gameManager.maxAccelSpeed = v; break;
            case Parameters.MinSpeed: gameManager.minAccelSpeed = v; break;
            case Parameters.MotorForceFactor: bike.motorForceFactor = v; break;
            case Parameters.MotorPerformancePeak: bike.motorPerformancePeak = v; break;
            case Parameters.FrictionDrag: bike.frictionDrag = v; break;
            case Parameters.BoostForce: gameManager.boostForce = v; break;
            case Parameters.BoostTorque: gameManager.boostTorque = v; break;
            case Parameters.BoostDuration: gameManager.boostDuration = v; break;
            // Ignored when no TFRampAdjust is set.
            case Parameters.RampHeight: if ( rampAdjust ) rampAdjust.Height = v; break;
            case Parameters.BrakeForceFactor: bike.brakeForceFactor = v; break;
            case Parameters.BrakeMax: bike.brakeMax = v; break;
            case  Parameters.Weight: Rigidbody r = bike.BikeRigidBody();
                r.mass = v; break;
        }
    }

    /// <summary>
    /// Writes every parameter as its base value, plus r.parameter for the swept one; a parameter
    /// missing from setParams is therefore set to 0. Example: base MotorMax 100 with offset 20
    /// gives 120.
    /// </summary>
    public void SetUpRun(Run r) {
        for (int i=0;i<(int)Parameters.NumEntries;i++) {
            // Get the current value of the parameter from the object.
            float v = paramaterOriginalValues[i];

            // Change it from the original base parameter (may not be zero)
            if ( i == (int)parameter )
                v += r.parameter;

            // Set the value in the game objects.
            SetParameter((Parameters)i,v);
        }
        if ( r.readOnly )
            Time.timeScale = replaySpeed;
        else
            Time.timeScale = simulateSpeed;
        // Starts the run at this run's rev level once all parameters are in place.
        gameManager.RunNewSimulation( r.revs );

    }

    /// <summary>
    /// Whether graphs plot against time or position.
    /// </summary>
    public XAxisLabels xAxis = XAxisLabels.Position;
    public enum XAxisLabels {
        Time,
        Position
    };
    public float zDepth = -10.0f;
    public Variables horizVariable=Variables.Speed;

    // Graph Drawing            
    public Color [] variableColours = new Color[(int)Variables.NumValues];
    public Color positionCol = Color.white;

    public Vector2 [] graphScale;
    public bool rerenderGraphs;

    public System.Collections.Generic.List<Graph> graphs = new System.Collections.Generic.List<Graph>();
    public System.Collections.Generic.List<int> graphRuns = new System.Collections.Generic.List<int>();

    public System.Collections.Generic.List<SetParamPair> setParams = new System.Collections.Generic.List<SetParamPair>();
    public System.Collections.Generic.List<GameObject> simulateOffsetObjects = new System.Collections.Generic.List<GameObject>();
    private System.Collections.Generic.List<Vector3> simulateStartOffsets = new System.Collections.Generic.List<Vector3>();

    /// <summary>
    /// Records each offset object's start position and skips null entries; every call appends, so
    /// positions from an earlier call stay at the front.
    /// </summary>
    public void Init() {
        foreach (GameObject o in simulateOffsetObjects){
            if ( o )
                simulateStartOffsets.Add(o.transform.position);
        }    
    }

    public float horizValue = 0.0f;
    LineRenderer SlipOneLine;

}
