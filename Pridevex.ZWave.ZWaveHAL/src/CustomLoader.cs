using System;
using System.Reflection;
using System.IO;
using Pridevex.ZWave.ZWaveHAL.Actions;

namespace Pridevex.ZWave.ZWaveHAL
{
    /// <summary>
    /// Every instance is created lazily on first access and cached for the life of the process.
    /// Nothing here resets these fields.
    /// </summary>
    public static class CustomLoader
    {
        #region Instance Data
        private static Assembly mCustomHalAssembly = null;
        private static BaseEntryPointHAL mInstance = null;
        private static NodesViewActions mNodesViewActions = null;
        private static ControllerViewActions mControllerViewActions = null;
        private static CommandClassViewActions mCommandClassViewActions = null;
        private static AssociationsViewActions mAssociationsViewActions = null;
        private static PollViewActions mPollViewActions = null;
        #endregion

        #region Properties

        /// <summary>
        /// Gets the NodesViewActions of the Plugin, an instance is created
        /// if no instance exist. The instance of NodesViewActions will be created
        /// by searching any subclass of NodesViewActions in the custom HAL .dll (must exist in the application folder)
        /// </summary>
        public static NodesViewActions NodesViewActions
        {
            get
            {
                CreateNodesViewActionsInstance();
                return mNodesViewActions;
            }
        }

        /// <summary>
        /// Gets the ControllerViewActions of the Plugin, an instance is created
        /// if no instance exist. The instance of ControllerViewActions will be created
        /// by searching any subclass of ControllerViewActions in the custom HAL .dll (must exist in the application folder)
        /// </summary>
        public static ControllerViewActions ControllerViewActions
        {
            get
            {
                CreateControllerViewActionsInstance();
                return mControllerViewActions;
            }
        }

        /// <summary>
        /// Gets the CommandClassViewActions of the Plugin, an instance is created
        /// if no instance exist. The instance of CommandClassViewActions will be created
        /// by searching any subclass of CommandClassViewActions in the custom HAL .dll (must exist in the application folder)
        /// </summary>
        public static CommandClassViewActions CommandClassViewActions
        {
            get
            {
                CreateCommandClassViewActionsInstance();
                return mCommandClassViewActions;
            }
        }

        /// <summary>
        /// Gets the AssociationsViewActions of the Plugin, an instance is created
        /// if no instance exist. The instance of AssociationsViewActions will be created
        /// by searching any subclass of AssociationsViewActions in the custom HAL .dll (must exist in the application folder)
        /// </summary>
        public static AssociationsViewActions AssociationsViewActions
        {
            get
            {
                CreateAssociationsViewActionsInstance();
                return mAssociationsViewActions;
            }
        }

        /// <summary>
        /// Gets the PollViewActions of the Plugin, an instance is created
        /// if no instance exist. The instance of PollViewActions will be created
        /// by searching any subclass of PollViewActions in the custom HAL .dll (must exist in the application folder)
        /// </summary>
        public static PollViewActions PollViewActions
        {
            get
            {
                CreatePollViewActionsInstance();
                return mPollViewActions;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Creates an instance of NodesViewActions by searching any
        /// subclass of NodesViewActions defined in the custom HAL .dll assembly 
        /// </summary>
        private static void CreateNodesViewActionsInstance()
        {
            // Once an instance exists, the assembly is never scanned again for this type.
            if (mNodesViewActions == null)
            {
                // Loads the entry point first. That sets mCustomHalAssembly and guarantees that
                // Instance is non-null for the constructor argument.
                LoadEntryPoint();

                if (mCustomHalAssembly != null)
                {
                    // Get all Types defined in the Custom HAL assembly
				    Type[] types = mCustomHalAssembly.GetTypes();
				    // The loop does not stop at the first match. If several subclasses exist, the
				    // last one in GetTypes order is kept.
				    for (int i = 0; i < types.Length; i++)
                    {
					    if (types[i].IsSubclassOf(typeof(NodesViewActions)))
                        {
						    // The subclass needs a constructor taking a BaseEntryPointHAL, or
						    // Activator.CreateInstance throws.
						    mNodesViewActions = (NodesViewActions)Activator.CreateInstance(types[i], Instance);
                        }
                    }
                }

                // If no Custom NodesViewActions implementation was found; revert to instantiate base.
                if (mNodesViewActions == null)
                {
                    // This is reached both when no custom assembly was found and when the assembly
                    // has no matching subclass.
                    mNodesViewActions = new NodesViewActions(Instance);
                }
            }
        }

        /// <summary>
        /// Creates an instance of ControllerViewActions by searching any
        /// subclass of ControllerViewActions defined in the custom HAL .dll assembly 
        /// </summary>
        private static void CreateControllerViewActionsInstance()
        {
            // Same pattern as the nodes view actions: cached once created, with the last matching
            // subclass winning.
            if (mControllerViewActions == null)
            {
                LoadEntryPoint();

                if (mCustomHalAssembly != null)
                {
                    // Get all Types defined in the Custom HAL assembly
				    Type[] types = mCustomHalAssembly.GetTypes();
				    for (int i = 0; i < types.Length; i++)
				    {
					    if (types[i].IsSubclassOf(typeof(ControllerViewActions)))
                        {
						    mControllerViewActions = (ControllerViewActions)Activator.CreateInstance(types[i], Instance);
                        }
                    }
                }

                // If no Custom ControllerViewActions implementation was found; revert to instantiate base.
                if (mControllerViewActions == null)
                {
                    mControllerViewActions = new ControllerViewActions(Instance);
                }
            }
        }

        /// <summary>
        /// Creates an instance of CommandClassViewActions by searching any
        /// subclass of CommandClassViewActions defined in the custom HAL .dll assembly 
        /// </summary>
        private static void CreateCommandClassViewActionsInstance()
        {
            // Same pattern as the nodes view actions: cached once created, with the last matching
            // subclass winning.
            if (mCommandClassViewActions == null)
            {
                LoadEntryPoint();

                if (mCustomHalAssembly != null)
                {
                    // Get all Types defined in the Custom HAL assembly
				    Type[] types = mCustomHalAssembly.GetTypes();
				    for (int i = 0; i < types.Length; i++)
				    {
					    if (types[i].IsSubclassOf(typeof(CommandClassViewActions)))
                        {
						    mCommandClassViewActions = (CommandClassViewActions)Activator.CreateInstance(types[i], Instance);
                        }
                    }
                }

                // If no Custom CommandClassViewActions implementation was found; revert to instantiate base.
                if (mCommandClassViewActions == null)
                {
                    mCommandClassViewActions = new CommandClassViewActions(Instance);
                }
            }
        }

        /// <summary>
        /// Creates an instance of AssociationsViewActions by searching any
        /// subclass of AssociationsViewActions defined in the custom HAL .dll assembly 
        /// </summary>
        private static void CreateAssociationsViewActionsInstance()
        {
            // Same pattern as the nodes view actions: cached once created, with the last matching
            // subclass winning.
            if (mAssociationsViewActions == null)
            {
                LoadEntryPoint();

                if (mCustomHalAssembly != null)
                {
                    // Get all Types defined in the Custom HAL assembly
				    Type[] types = mCustomHalAssembly.GetTypes();
				    for (int i = 0; i < types.Length; i++)
				    {
					    if (types[i].IsSubclassOf(typeof(AssociationsViewActions)))
                        {
						    mAssociationsViewActions = (AssociationsViewActions)Activator.CreateInstance(types[i], Instance);
                        }
                    }
                }

                // If no Custom AssociationsViewActions implementation was found; revert to instantiate base.
                if (mAssociationsViewActions == null)
                {
                    mAssociationsViewActions = new AssociationsViewActions(Instance);
                }
            }
        }


        /// <summary>
        /// Creates an instance of PollViewActions by searching any
        /// subclass of PollViewActions defined in the custom HAL .dll assembly 
        /// </summary>
        private static void CreatePollViewActionsInstance()
        {
            // Same pattern as the nodes view actions: cached once created, with the last matching
            // subclass winning.
            if (mPollViewActions == null)
            {
                LoadEntryPoint();

                if (mCustomHalAssembly != null)
                {
                    // Get all Types defined in the Custom HAL assembly
                    Type[] types = mCustomHalAssembly.GetTypes();
                    for (int i = 0; i < types.Length; i++)
                    {
                        if (types[i].IsSubclassOf(typeof(PollViewActions)))
                        {
                            mPollViewActions = (PollViewActions)Activator.CreateInstance(types[i], Instance);
                        }
                    }
                }

                // If no Custom PollViewActions implementation was found; revert to instantiate base.
                if (mPollViewActions == null)
                {
                    mPollViewActions = new PollViewActions(Instance);
                }
            }
        }

        /// <summary>
        /// Gets the instance of the EntryPointHAL
        /// This will find the custom HAL .dll which is located in the current directory.
        /// In the .dll it will search for any subclass of BaseEntryPointHAL. When found this class will be instantiated and used
        /// as the main class implementing all the logic for the HAL. If no such subclass is found, the base class (BaseEntryPointHAL) will be instantiated and used.
        /// </summary>
        public static BaseEntryPointHAL Instance
        {
            // Never returns null. If nothing custom loads, the base class is used.
            get 
            {
                LoadEntryPoint();
                return mInstance;
            }
        }

        private static void LoadEntryPoint()
        {
            if (mInstance == null)
            {
                // Searches Environment.CurrentDirectory, the process working directory, which can
                // differ from the executable's folder.
                string[] files = Directory.GetFiles(Environment.CurrentDirectory, "DRAVODEX*CustomHAL.dll");

                if (files != null && files.Length > 0)
                {
                    // Exactly zero or one matching file is accepted. Two or more throw instead of
                    // picking one.
                    if (files.Length > 1)
                    {
                        throw new ApplicationException("too many Custom HAL found");
                    }

                    // Assembly.LoadFrom throws if the file cannot be loaded. No fallback to the
                    // base class happens in that case.
                    mCustomHalAssembly = Assembly.LoadFrom(files[0]);
                    if (mCustomHalAssembly != null)
                    {
                        // Get all Types defined in the Custom HAL assembly
                        Type[] types = mCustomHalAssembly.GetTypes();
                        for (int i = 0; i < types.Length; i++)
                        {
                            // As with the view actions, the last matching subclass wins. It must
                            // have a public parameterless constructor.
                            if (types[i].IsSubclassOf(typeof(BaseEntryPointHAL)))
                            {
                                mInstance = (BaseEntryPointHAL)Activator.CreateInstance(types[i]);
                            }
                        }
                    }
                }
                // mCustomHalAssembly stays set even when it holds no entry-point subclass. The
                // view-action lookups still scan it.
                if (mInstance == null)
                {
                    mInstance = new BaseEntryPointHAL();
                }
            }
        }

  #endregion
    }
}
