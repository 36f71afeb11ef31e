/*
 * Manages which Environment is current: a screen with its own GUI, 3D camera, scene prefab and
 * routine chain. A stack lets one environment be covered by another and resumed later. Switches
 * are never immediate: ReplaceEnvironment queues its work to run before the current Update, and
 * Push and Pop queue theirs after it. UpdateCicle, called each frame, drains each queue around one
 * Update of the current environment. On activation, each instance switches its parts on together
 * and copies its scene's baked lighting and fog into Unity's global LightmapSettings and
 * RenderSettings. Escape presses go to a stack of handlers, and static events let listeners see
 * state changes and transitions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanteTra.Develop;
using LanteTra.UI;

namespace LanteTra
    {
    public class Environment
        {
        /// <summary>
        /// A deferred call queued for UpdateCicle, plus a label used in error reports.
        /// </summary>
        struct EnvironmentRoutine
            {
            public Action routine;
            public string name;
            public EnvironmentRoutine(Action routine, string name)
                {
                this.routine = routine;
                this.name = name;
                }
            }

        /// <summary>
        /// Copy of the global lighting and fog values that ApplaySceneSettining writes back
        /// whenever this environment becomes active.
        /// </summary>
        protected struct SceneSettining
            {
            //lighting
            public LightmapsMode lmMode;
            public LightmapData[] lmData;
            public Color ambientColor;
            public Material skyBox;
            public LightProbes lightProbes;

            //fog                       
            public Color fogColor;
            public FogMode fog;
            public float fogDensity;
            public float fogStartDistance;
            public float fogEndDistance;
            }

        /// <summary>
        /// The active environment; null before the first switch and after the last one is popped.
        /// </summary>
        static Environment _current;
        /// <summary>
        /// Covered environments, deactivated but not removed, which PopEnvironment resumes in
        /// reverse order.
        /// </summary>
        static Stack<Environment> envStack;
        static Queue<EnvironmentRoutine> executeAfterUpdate;
        static Queue<EnvironmentRoutine> executeBeforeUpdate;
        public static Environment current
            {
            get { return _current; }
            }

        /// <summary>
        /// Queued to run before the next Update. The old current is deactivated and removed rather
        /// than stacked, unused assets are unloaded, and the new one is activated and updated once;
        /// UpdateCicle's main call then updates it again in the same cycle.
        /// </summary>
        public static void ReplaceEnvironment(Environment env)
            {
            ExecuteBeforeUpdate(
                delegate
                    {
                    if (_current != null)
                        {
                        _current.Deactivation();
                        _current.Remove();
                        }
                    Resources.UnloadUnusedAssets();
                    _current = env;
                    _current.Activation();
                    _current.Update();
                    }, "Replace Env ");
            }

        /// <summary>
        /// Queued to run after the update. The current environment is pushed and deactivated but
        /// kept alive, then the new one is activated and updated. name records the last step
        /// reached, so the error report says where a failure happened; for example, an exception in
        /// the new environment's Activation is reported with "Trace: Activation Current".
        /// </summary>
        public static void PushEnvironment(Environment env)
            {
            ExecuteAfterUpdate(
                delegate
                    {
                    string name = string.Empty;
                    try
                        {
                        if (_current != null)
                            {
                            envStack.Push(_current);
                            name = "Deactivation past";
                            _current.Deactivation();
                            name = "Past state changed";
                            }
                        Resources.UnloadUnusedAssets();
                        _current = env;
                        name = "Activation Current";
                        _current.Activation();
                        name = "Current state changed";
                        name = "Current update";
                        _current.Update();
                        }
                    catch (Exception e)
                        {
                        DevTools.Report("Unhandled Push environment exception",
                            "Trace: " + name + "\n" + e.Message +
                            "\nStack:" + e.StackTrace, ReportLevel.error);
                        }
                    }, "Push Env " + env.ToString());
            }
        
        /// <summary>
        /// Queued to run after the update. The current environment is deactivated and removed for
        /// good, and the top of the stack, if any, is reactivated and updated. With an empty stack,
        /// current stays null and UpdateCicle skips its Update.
        /// </summary>
        public static void PopEnvironment()
            {
            ExecuteAfterUpdate(
                delegate {

                        _current.Deactivation();
                        _current.Remove();

                        _current = null;
                        Resources.UnloadUnusedAssets();
                        if (envStack.Count > 0)
                            {
                            _current = envStack.Pop();
                            _current.Activation();
                            _current.Update();
                            }
                    }, "popEnv");
            }

        public static void ExecuteAfterUpdate(Action routine, string name)
            {
            var environmentRoutine = new EnvironmentRoutine(routine, name);
            executeAfterUpdate.Enqueue(environmentRoutine);
            }

        /// <summary>
        /// Routines queued here run at the start of the next UpdateCicle, before the current
        /// environment's Update.
        /// </summary>
        public static void ExecuteBeforeUpdate(Action routine, string name)
            {
            var environmentRoutine = new EnvironmentRoutine(routine, name);
            executeBeforeUpdate.Enqueue(environmentRoutine);
            }

        /// <summary>
        /// Runs one frame: before-update routines, then the current environment's Update, then
        /// after-update routines. Each loop takes the queue length first, so routines queued while
        /// a queue drains wait for the next cycle. Each routine is wrapped separately, so a failure
        /// is reported with its name and the remaining routines still run.
        /// </summary>
        public static void UpdateCicle()
            {

            int count = executeBeforeUpdate.Count;
            while (count > 0)
                {
                // Preset so the catch block has a name to report even if Dequeue itself throws.
                EnvironmentRoutine eR = new EnvironmentRoutine(null, "?? Undef Routine ??");
                try
                    {
                    count--;
                    eR = executeBeforeUpdate.Dequeue();
                    eR.routine.Invoke();
                    }
                catch (Exception e)
                    {
                    DevTools.Report("Before update routine e:" + _current + "->" + eR.name, e.Message + "\n" + e.StackTrace, ReportLevel.error);
                    }
                }

            // Runs between the two queues, so a replacing environment is already active here and a
            // pushed one is not yet.
            if (_current != null)
                _current.Update();


            count = executeAfterUpdate.Count;
            while (count > 0)
                {
                EnvironmentRoutine eR = new EnvironmentRoutine(null, "?? Undef Routine ??");
                try
                    {
                    count--;
                    eR = executeAfterUpdate.Dequeue();
                    eR.routine.Invoke();
                    }
                catch (Exception e)
                    {
                    DevTools.Report("Afterupdate routine e:" + _current + "->" + eR.name, e.Message + "\n" + e.StackTrace, ReportLevel.error);
                    }
                }
            }

        /// <summary>
        /// Tears everything down: it removes the current environment and every stacked one, and
        /// drops pending after-update routines. A current environment must exist when it is called.
        /// </summary>
        public static void RemoveManager()
            {
            Debug.Log("RemoveAllEnvirinments");
            _current.Deactivation();
            _current.Remove();
            _current = null;

            while (envStack.Count != 0)
                {
                Environment env = envStack.Pop();
                env.Remove();
                }
            executeAfterUpdate.Clear();
            }

        /// <summary>
        /// These numbers are initial capacities; the collections grow as needed.
        /// </summary>
        static Environment()
            {
            envStack = new Stack<Environment>(10);
            executeAfterUpdate = new Queue<EnvironmentRoutine>(20);
            executeBeforeUpdate = new Queue<EnvironmentRoutine>(20);
            }

        /// <summary>
        /// Every instance starts with an empty routine chain headed by routineRoot and with no
        /// escape handlers.
        /// </summary>
        public Environment()
            {
            routineRoot = new Routine(null, 0);
            escapeActions = new Stack<Func<bool>>();
            }

        /// <summary>
        /// Calls the handlers of a static event. A null handler list counts as a failure, and any
        /// exception, whether from that check or from a handler, is recorded to Metrics under the
        /// given name instead of propagating. As with any multicast delegate, handlers after a
        /// throwing one do not run.
        /// </summary>
        public static void Execute<T>(Action<T> action, T e, string name)
            {
            try
                {
                if (action == null)
                    {
                    throw new Exception("EventHandler Is Null");
                    }
                action(e);
                }
            catch (Exception ex)
                {
                Metrics.LogEvent("issue", new MetricEventParam("eventException",name));
                Metrics.LogError("Event exception. Name: " + name + " Message:" +  ex.Message, ex.StackTrace);
                }
            }

        #region EnvironmentEvents
        #region Environment state changed
        public static event Action<Environment_StateChanged> onEnvironmentStateChanged;
        /// <summary>
        /// Creates the event, raises it and returns it, so the caller can check whether a listener
        /// cancelled it.
        /// </summary>
        public static Environment_StateChanged Environment_StateChanged(Environment environment, Environment_State state)
            {
            Environment_StateChanged e = new Environment_StateChanged(environment, state);
            Execute(onEnvironmentStateChanged, e, "onEnvironmentStateChanged");
            return e;
            }
        #endregion
        #region Environment transition
        public static event Action<Environment_Transition> onEnvironmentTransition;
        /// <summary>
        /// Raises the transition and returns it, so the caller can read canceled, replaced and
        /// removeTarget as set by listeners.
        /// </summary>
        public static Environment_Transition Environment_Transition(Environment from, Environment to)
            {
            Environment_Transition e = new Environment_Transition(from, to);
            Execute(onEnvironmentTransition, e, "onEnvironmentTransition");
            return e;
            }
        #endregion

#endregion
        /// <summary>
        /// Per-instance notifications raised directly rather than through Execute, so a handler's
        /// exception reaches the caller of Remove or RemoveScene.
        /// </summary>
        public event Action<Environment, Environment_State> eventProcessing;

        public MainGameCamera GetCamera()
            {
            return camera3d;
            }

        //RESOURCES

        public LanteTra.UI.GUI GUI;                    // gui and camera3d  
        protected MainGameCamera camera3d;
        private Routine routineRoot;
        protected CameraController _cameraController;
        /// <summary>
        /// Setting a controller creates the camera on first use, disables the previous controller,
        /// and binds the new one to this environment's camera before enabling it.
        /// </summary>
        public CameraController cameraController
            {
            get { return _cameraController; }
            set
                {
                if (camera3d == null)
                    camera3d = new MainGameCamera();
                if (_cameraController != null)
                    _cameraController.SetActive(false);
                _cameraController = value;
                value.camera = camera3d;
                value.SetActive(true);
                }
            }

        protected SceneSettining sceneSettining;            // Scene settings

        protected Stack<Func<bool>> escapeActions;          // esc action list

        protected bool activated;                           // statuses
        protected bool _removed;
        public bool removed
            {
            get { return _removed; }
            }

        /// <summary>
        /// The stored scene settings are reapplied on every activation because lightmaps, fog and
        /// skybox are global and another environment may have changed them while this one was
        /// inactive.
        /// </summary>
        public virtual void Activation()                    // activation
            {
            activated = true;
            if (GUI != null)
                GUI.Activation();
            if(camera3d != null)
                camera3d.Activate();
            ApplaySceneSettining();
            if (_sceneGO != null)
                _sceneGO.SetActive(true);
            }

        /// <summary>
        /// Global lighting is left as it is; the next environment to activate overwrites it.
        /// </summary>
        public virtual void Deactivation()                  // deactivation
            {
            activated = false;
            if (GUI != null)
                GUI.Deactivation();
            if (camera3d != null)
                camera3d.Deactivate();
            if (_sceneGO != null)
                _sceneGO.SetActive(false);
            }

        public virtual void SceneReady() { }                 // handler when scene ready
        BundleDescriptor sceneBundle;

        private GameObject _sceneGO;
        public GameObject sceneGO {
            get { return _sceneGO; }
            }

        /// <summary>
        /// With unloadAsset false the bundle stays loaded and referenced; SetScene uses this when
        /// the new scene comes from the same bundle.
        /// </summary>
        public virtual void RemoveScene(bool unloadAsset = true)       //unload scene
            {
            if (eventProcessing != null)
                eventProcessing(this, Environment_State.sceneRemove);
            if (_sceneGO != null)
                {
                UnityEngine.Object.Destroy(_sceneGO);
                _sceneGO = null;
                }
            if (unloadAsset)
                {
                if (sceneBundle != null)
                    {
                    BundleManager.UnloadBundle(sceneBundle);
                    sceneBundle = null;
                    }
                }
            }

        /// <summary>
        /// _removed is set first, so SetScene becomes a no-op and any later Update throws. The
        /// scene's bundle is always unloaded here.
        /// </summary>
        public virtual void Remove()
            {
            _removed = true;
            if (eventProcessing != null)
                eventProcessing(this, Environment_State.remove);

            if (GUI != null)
                GUI.Remove();
            if(camera3d != null)
                camera3d.Remove();
            RemoveScene();
            }

        /// <summary>
        /// Handlers are last in, first out: the most recently pushed one handles the next Escape.
        /// </summary>
        public void PushEscapeAction(Func<bool> escape)         // add esape action
            {
            escapeActions.Push(escape);
            }

        public void PopEscapeAction()                           // remove esape action
            {
            escapeActions.Pop();
            }

        public void AddRoutine(Routine routine)             // add scene invoke
            {
            routineRoot.Append(routine);
            }

        /// <summary>
        /// Instantiates the bundle's main asset at the origin. If the screen is not active, the
        /// scene is kept hidden and its settings wait for Activation. A scene already set is removed
        /// first, and its bundle unloaded unless it is the same bundle.
        /// </summary>
        public void SetScene(BundleDescriptor bundle)     // set scene
            {
            // A removed environment ignores new scenes.
            if (_removed)
                return;
            GameObject prefab = bundle.mainAsset as GameObject;
            if (prefab == null)
                {
                DevTools.Report("Scene main asset is null. " + bundle.name, "Environment: " + ToString(), ReportLevel.warning);
                return;
                }

            GameObject sceneGO = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
            // Without SceneParams the previous settings are kept, so the new scene inherits
            // whatever lighting values were stored last.
            SceneParams sceneParams = sceneGO.GetComponent<SceneParams>();
            if (sceneParams != null)                                    // If scene contain scene directly -> import settings from scene
                {
                // Assigns renderer lightmap indices and the global light probes immediately, even
                // when this environment is inactive.
                sceneParams.Applay();
                sceneGO.name = sceneParams.name;
                sceneSettining.lightProbes = sceneParams.probes;
                sceneSettining.lmMode = sceneParams.lightmapMode;
                // lightmapsCount must not exceed the length of lightmapLight, or the loop below
                // throws.
                sceneSettining.lmData = new LightmapData[sceneParams.lightmapsCount];
                for (int i = 0; i < sceneParams.lightmapsCount; i++)
                    {
                    sceneSettining.lmData[i] = new LightmapData { lightmapColor = sceneParams.lightmapLight[i], lightmapDir = sceneParams.lightmapLight[i] };
                    }

                sceneSettining.ambientColor = sceneParams.ambientLight;
                sceneSettining.fogColor = sceneParams.fogColor;
                sceneSettining.fog = sceneParams.fog;
                sceneSettining.fogDensity = sceneParams.fogDensity;
                sceneSettining.fogStartDistance = sceneParams.fogStartDistance;
                sceneSettining.fogEndDistance = sceneParams.fogEndDistance;

                sceneSettining.skyBox = sceneParams.skyBox;
                }

            if (_sceneGO != null)
                RemoveScene(sceneBundle != bundle);
            _sceneGO = sceneGO;
            this.sceneBundle = bundle;

            // An inactive environment keeps the scene hidden; Activation later shows it and
            // applies the settings.
            if (activated)
                ApplaySceneSettining();
            else
                sceneGO.SetActive(false);
            }

        /// <summary>
        /// Every stored field is written, including null lightmap data and skybox when no
        /// SceneParams has been read.
        /// </summary>
        private void ApplaySceneSettining()
            {                                    // scene settings impost when scene active
            LightmapSettings.lightmaps = sceneSettining.lmData;
            LightmapSettings.lightmapsMode = sceneSettining.lmMode;
            LightmapSettings.lightProbes = sceneSettining.lightProbes;

            RenderSettings.ambientLight = sceneSettining.ambientColor;
            RenderSettings.fogColor = sceneSettining.fogColor;
            RenderSettings.skybox = sceneSettining.skyBox;
            RenderSettings.fogMode = sceneSettining.fog;
            RenderSettings.fogDensity = sceneSettining.fogDensity;
            RenderSettings.fogStartDistance = sceneSettining.fogStartDistance;
            RenderSettings.fogEndDistance = sceneSettining.fogEndDistance;

            }

        /// <summary>
        /// Updating a removed environment is logged to Metrics and then thrown. Otherwise the order
        /// is GUI, then the camera controller (only while enabled), then the routine chain, then
        /// the Escape key check.
        /// </summary>
        public virtual void Update()                           
            {
            if (_removed)
                {
                Metrics.LogEvent("issue", new MetricEventParam("environment", new MetricEventParam(this.ToString(), "update_removed")));
                throw new Exception("Update removed environment " + this.ToString());
                }
            if (GUI != null)
                GUI.Update();
            if (_cameraController != null && _cameraController.enabled)
                _cameraController.Update();
                {
                // The next link is read before r.Update runs, so the walk continues from the link
                // that existed before the update.
                Routine r = routineRoot.GetNext();          // iterate routine chain
                Routine n;
                while (r != null)
                    {
                    n = r.GetNext();
                    r.Update();
                    r = n;
                    }
                }


            // UpdateCicle updates only the current environment, so only its handlers see the key.
            if (Input.GetKeyDown(KeyCode.Escape))
                Escape();
            }

        /// <summary>
        /// Set while an escape is queued, so repeated presses before the next cycle queue only one
        /// handler call.
        /// </summary>
        bool escapeLocked;
        /// <summary>
        /// The top handler runs on the next before-update pass: returning true pops it, and
        /// returning false keeps it for the next press. With no handlers, the press is ignored.
        /// </summary>
        public void Escape()
            {
            if (escapeLocked)
                return;
            if (escapeActions.Count != 0)
                {
                escapeLocked = true;
                ExecuteBeforeUpdate(delegate
                {
                    escapeLocked = false;
                    if (escapeActions.Peek()())
                        {
                        escapeActions.Pop();
                        }                   
                }, "EnvEscape");
                }
            }
        }
    }
