/*
 * Hosts one sequence definition at a time. It loads and saves that definition through a serializer
 * and builds a SequenceRuntime from it, which runs on one background thread. Construction makes
 * the host the process default service provider and its type resolver, hooks assembly resolution,
 * preloads assemblies from the user, sample and configured locations, and fills a label-sorted
 * list of type alternates offered as variable types. Definition changes only raise a flag, and the
 * next run or step rebuilds the runtime from it. Static members cache the license check that gates
 * saving, the registry-derived directories, and the content kinds built from configuration or from
 * built-in defaults.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.IO;
using System.Resources;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

using WinRegistry = Microsoft.Win32.Registry;
using RegistryKey = Microsoft.Win32.RegistryKey;

using Agilent.Adn.Licensing;
using Agilent.TMFramework;
using Agilent.TMFramework.Configuration;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.ComponentModel.Utility;
using Agilent.TMFramework.ComponentModel.LimitCheckers;
using Agilent.TMFramework.ResultsManagement;
using Agilent.TMFramework.InstrumentIO;
using Agilent.TMFramework.InstrumentIO.Configuration;

namespace Agilent.TMFramework.Sequencing.Design
{
    /// <summary>
    /// A host for a SequenceDefinition and other programmed items.
    /// </summary>
    public sealed class SequenceHost : Component, ITypeResolutionService, ISite
    {
        /// <summary>
        /// These come in pairs. IsValid tries the toolkit registry key and feature prefix first and
        /// falls back to this product's pair. Each registry prefix is joined with the two-part
        /// assembly version to form the subkey that holds the ProductKey value.
        /// </summary>
        private const string c_toolkitRegistryKeyPrefix = "SOFTWARE\\Agilent\\TMToolkit";
        private const string c_toolkitFeatureNamePrefix = "TMToolkit";
        private const string c_thisFeatureNameSuffix = "";
        private const string c_thisRegistryKeyPrefix = "SOFTWARE\\Agilent\\Test Automator";
        private const string c_thisFeatureNamePrefix = "TestAutomator";

        /// <summary>
        /// The name of the runtime thread.
        /// </summary>
        public const string SequenceRuntimeThreadName = "SequenceRuntime";

        /// <summary>
        /// GetSubKeyName appends the two-part assembly version to this path, so the definitions
        /// directory setting is kept separately for each major.minor version. For example, version
        /// 3.1 reads and writes the "3.1" subkey.
        /// </summary>
        private const string c_sequencingSubKey = "Software\\Agilent\\Test Automator" ;
        /// <summary>
        /// These are value names read under the versioned subkey. The definitions directory is read
        /// from the current user hive and the install directory from the local machine hive.
        /// </summary>
        private const string c_definitionsDirectory = "DefinitionsDirectory";
        private const string c_installDirectory = "InstallDir";

        /// <summary>
        /// The Name of using the application domain.
        /// </summary>
        public const string DefinitionAppDomainName = "AgilentSequence";
        /// <summary>
        /// Configuration section for extra reference assemblies. Each entry is a dictionary whose
        /// "value" key holds an assembly name that LoadReferenceAssemblies passes to
        /// AppDomain.Load.
        /// </summary>
        private const string s_ReferenceSectionName = "agilent.tmFramework.sequencing/references";
        private const string s_referenceAssemblyName = "value";

        /// <summary>
        /// Configuration section for usable variable types. Each entry dictionary gives a type name
        /// under "type" and, optionally, an interface name under "asType" that
        /// AddConfigurationUsableTypes resolves against that type.
        /// </summary>
        private const string s_usableTypesSectionName = "agilent.tmFramework.sequencing/variableTypes";
        private const string s_usableTypeTypeName = "type";
        private const string s_usableTypeAsTypeName = "asType";

        /// <summary>
        /// Keys of one content-kind entry dictionary. InitialSequenceKindsConfigurationSettings
        /// writes them and GetConfigContentKinds reads them back into SequenceContentKind objects,
        /// so the two must use the same key strings.
        /// </summary>
        private const string s_kindName = "name";
        private const string s_kindCaption = "caption";
        private const string s_kindCategory = "category";
        private const string s_kindDefinitionType = "definitionType";
        private const string s_kindEditorType = "editorType";
        private const string s_kindRuntimeType = "runtimeType";
        private const string s_kindHostObjectType = "hostObjectType";
        private const string s_kindXmlType = "xmlType";
        private const string s_kindImageResourceName = "imageResourceName";
        private const string s_disabledImageResourceName = "disabledImageResourceName";
        private const string s_kindMenuPosition = "menuPosition";

        /// <summary>
        /// Holds the services this host adds itself, the pause provider and the type resolver.
        /// GetService asks it before falling back to the component's site.
        /// </summary>
        BaseServiceManager m_serviceManager = null;
        IPauseService m_iPauseService = null;

        /// <summary>
        /// Counts Dispose calls. Dispose uses Interlocked.Increment on it so that only the first
        /// call, on any thread, runs the cleanup.
        /// </summary>
        int m_sequenceHostDisposeCount = 0;

        /// <summary>
        /// Construct an instance of a SequenceHost.
        /// </summary>
        /// <param name="container">A container to add to.</param>
        public SequenceHost(IContainer container) 
        {
            // Adding the host to a container sites it, which gives the base GetService a site to
            // fall back to. A null container leaves the host unsited.
            if (container != null)  container.Add(this);
            InitializeSequenceHost();
        }

        /// <summary>
        /// Construct an instance of a SequenceHost.
        /// </summary>
        public SequenceHost() 
        {
            InitializeSequenceHost();
        }

        /// <summary>
        /// The order of steps matters. The service manager is built from the current default
        /// provider before this host replaces it, the resolve hook is attached before any
        /// assemblies are preloaded, and the assemblies are loaded before the configured type names
        /// are looked up.
        /// </summary>
        private void InitializeSequenceHost() 
        {
            // The default provider is read here, before it is overwritten with this host a few
            // steps later, so the manager never receives the host itself as its provider.
            m_serviceManager = new BaseServiceManager( TmDefaultServiceProvider.DefaultServiceProvider, false );
            m_iPauseService = new PauseProvider();
            // After these registrations, GetService on this host returns the pause provider and
            // the host itself for ITypeResolutionService, without consulting the site.
            m_serviceManager.AddService(typeof(IPauseService), m_iPauseService);
            m_serviceManager.AddService(typeof(ITypeResolutionService), this);
            
            // From this point, code that asks the framework default provider for a service reaches
            // this host. Every new SequenceHost takes this role over from the previous one.
            TmDefaultServiceProvider.DefaultServiceProvider = this;
            // Attached before LoadReferenceAssemblies so that assemblies preloaded there can have
            // their dependencies found by searching the definitions, samples and current
            // directories.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolver);

            // Loads the user and sample bin assemblies and the configured references. This
            // registers them as type-source assemblies without adding their types to the
            // alternates list.
            LoadReferenceAssemblies();
            // The new instance is not stored. Only its construction is used here.
            new LimitChecker();

            // Referencing DirectIOSessionFactory requires the assembly that defines it to be
            // loadable when this method runs.
            Type aType = typeof(DirectIOSessionFactory);
            if (aType == null) throw new ApplicationException("Unable to load Agilent.TMFramework.InstrumentIO.Configuration assembly");

            // Runs last, so that the configured variable type names can be found among the
            // assemblies already loaded above.
            AddConfigurationUsableTypes();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed.</param>
        protected override void Dispose(bool disposing) 
        {
            //ensure only 1 dispose runs.
            if(Interlocked.Increment(ref m_sequenceHostDisposeCount) != 1 ) { return; }
            
            // Deleting the definition also deletes the runtime and raises DefinitionUnloading.
            // With both present, the runtime check that follows is already false. It only acts
            // when a runtime exists without a definition.
            if (disposing)
            {
                if (Definition != null)  DeleteDefinition();
                if (m_sequenceRuntime != null)  DeleteSequenceRuntime();

                // Drops the host's reference to the display control. The control itself is not
                // disposed here.
                m_topLevelControl = null;
            }
            // The base class still runs for the finalizer path, where disposing is false and the
            // definition and runtime are left alone.
            base.Dispose (disposing);
        }

        //Allows object to live forever.
        public override object InitializeLifetimeService() 
        {
            // Returning null gives this MarshalByRefObject an unlimited remoting lease, so a
            // remote proxy to the host does not expire.
            return null;
        }

        /// <summary>
        /// The license check result is cached in these static fields. s_isValid is set only on
        /// success, so a failed check is repeated in full on every later call.
        /// </summary>
        private static bool s_isValid = false;
        private static bool s_isTMToolkit = false;
        private static string s_productInfo = string.Empty;

        /// <summary>
        /// Whether the product is TM Toolkit (or Test Automator, which is part of TM Toolkit).
        /// </summary>
        public static bool IsTMToolkit
        {
            get 
            {
                // IsValid runs first because it is what sets s_isTMToolkit. That flag stays false
                // when only the fallback license succeeds.
                return IsValid() && s_isTMToolkit;
            }
        }

        /// <summary>
        /// Extra information about this product, typically its serial number.
        /// </summary>
        public static string ProductInfo
        {
            get
            {
                // Called for its side effect of filling s_productInfo, whether with a product key
                // or an error text. Its result is ignored.
                IsValid();
                return s_productInfo;
            }
        }
        
        /// <summary>
        /// Checks product keys.  Used to determine whether this application is to be licensed to execute.
        /// </summary>
        /// <returns>True if valid license.  False otherwise.</returns>
        public static bool IsValid() 
        {
            // Once a license has succeeded, later calls return immediately without touching the
            // registry or the licensing library.
            if (s_isValid) return true;

            // The two-part assembly version, for example "3.1", picks the registry subkey that
            // holds each product key.
            string tmFrameworkversion = typeof(SequenceHost).Assembly.GetName().Version.ToString(2);
            string version = tmFrameworkversion;

            // The licensing version and the feature names use this fixed version text rather than
            // the assembly version. Removing its dots gives "20", so the first feature name is the
            // toolkit prefix followed by "20" and the empty suffix.
            version	= "2.0";
            // The toolkit license is validated as a trial when this product's own key is empty or
            // absent, even though the key passed in is the toolkit key.
            bool isTrial = (GetProductKey(c_thisRegistryKeyPrefix, tmFrameworkversion) == string.Empty);
            string productKey = GetProductKey(c_toolkitRegistryKeyPrefix, tmFrameworkversion);
            string featureName = c_toolkitFeatureNamePrefix + version.Replace(".","") + c_thisFeatureNameSuffix;

            string licenseFileName = string.Empty;
            bool isSerialized = false;

            // First attempt, against the toolkit license. On success both flags are set, and the
            // product key becomes the product info only when the license reports that it is not
            // serialized.
            try
            {
                LicenseUtil.ValidateLicense(featureName, 
                    version, 
                    productKey, 
                    isTrial, 
                    out licenseFileName,
                    out isSerialized);

                if (isSerialized == false)
                {
                    s_productInfo = productKey;
                }

                s_isTMToolkit = true;
                s_isValid = true;
            } 
            catch (AdnLicenseException)
            {
                productKey = GetProductKey(c_thisRegistryKeyPrefix, tmFrameworkversion);
                featureName = c_thisFeatureNamePrefix + version.Replace(".","") + c_thisFeatureNameSuffix;
                licenseFileName = string.Empty;
                isSerialized = false;
                try
                {
                    LicenseUtil.ValidateLicense(featureName, 
                        version, 
                        productKey, 
                        true,
                        out licenseFileName,
                        out isSerialized);

                    if (isSerialized == false)
                    {
                        s_productInfo = productKey;
                    }
                    // Only the validity flag is set on this path, so IsTMToolkit returns false
                    // while IsValid returns true.
                    s_isValid = true;
                } 
                catch (AdnLicenseException lErr)
                {
                    // When both attempts fail, s_productInfo gets a message chosen by the major
                    // error number: missing feature, missing configuration file, or a general
                    // error with the error numbers. Only the general case shows a message box.
                    string lUpgradeMessage   =	"To purchase Agilent T&M Toolkit, visit http://www.toolkit-vendor.example/find/toolkit.";

                    if (lErr.MajorErrorNumber == LicenseUtil.LmNoFeature)
                    {
                        s_productInfo = "The application is not initialized for evaluation.  "
                            + "Please re-install the product.";
                    }
                    else if (lErr.MajorErrorNumber == LicenseUtil.LmNoConfFile)
                    {
                        string l30DaysExpired		=	"The 30 day evaluation period has expired.";
                        s_productInfo	=	productKey + " " + l30DaysExpired + "\r\n" + lUpgradeMessage;
                    }
                    else 
                    {
                        string lLicensingError		=	"A licensing error has occurred.";
                        string lErrDetailsLabel		=	"Error Details:";
                        string lErrNumberLabel		=	"Error Number:";
                        // Formats as the label followed by "major,minor (system)". Major 1, minor
                        // 2 and system 0 give "Error Number: 1,2 (0)".
                        string lErrorNumber			=   string.Format("{0} {1},{2} ({3})",
                            lErrNumberLabel, 
                            lErr.MajorErrorNumber,
                            lErr.MinorErrorNumber,
                            lErr.SystemErrorNumber);
                        string lAssistance			=	"For assistance on resolving product key errors visit http://www.toolkit-vendor.example/find/assist.";
                        // Newlines in the library message become CRLF so that the text shows
                        // correctly in Windows text controls that display s_productInfo.
                        string lErrMsg				=	((Exception)lErr).Message.Replace( "\n", "\r\n");//Handle \n 
                        s_productInfo			=	productKey + " " 
                            + lLicensingError	+ "\r\n" 
                            +  lErrDetailsLabel + " " 
                            + lErrMsg + "\r\n"
                            + lErrorNumber + "\r\n"
                            + lAssistance;

                        // The message box text uses plain newlines and leaves out the product key
                        // and error numbers that s_productInfo carries.
                        StringBuilder optString	=	new StringBuilder();
                        optString.Append(lLicensingError);
                        optString.Append("\n\n");
                        optString.Append(((Exception)lErr).Message);
                        optString.Append("\n\n");
                        optString.Append(lAssistance);

                        MessageBox.Show(optString.ToString(), "Product Key Failure", MessageBoxButtons.OK,MessageBoxIcon.Error);
                    }

                    // Returns without setting s_isValid, so the next call to IsValid, IsTMToolkit
                    // or ProductInfo validates again and may show the box again.
                    return false;
                }
            }
            return s_isValid;
        }

        /// <summary>
        /// Returns the product key from the Agilent Test Automator key
        /// or empty string if none found.
        /// </summary>
        private static string GetProductKey(string keyName, string version)
        {
            // Returns empty when the key or value is missing or the registry access fails. A value
            // that exists but is not a string gives null through the as cast.
            string result = string.Empty;

            RegistryKey optKey= null;
            try
            {
                // Path.Combine joins the prefix and version with a backslash, which is also the
                // registry separator. The key is opened for writing, and a refused open is caught
                // below and yields empty.
                optKey = WinRegistry.LocalMachine.OpenSubKey(Path.Combine(keyName, version), true);
                if (optKey != null) 
                {
                    result = optKey.GetValue("ProductKey","") as string;
                }
            }
            catch (Exception exp)
            {
                // Failures are only traced. Callers cannot tell a missing key from a refused one,
                // because both give an empty result.
                Trace.WriteLine("Failed to retrieve product key from registry. " +
                    "Exception info: " + exp);
                //just return empty string
            }
            finally 
            {
                // Closing in finally releases the registry handle on both the success and failure
                // paths.
                if (optKey != null) 
                {
                    optKey.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// Return a service of a given type or null if not found.
        /// </summary>
        /// <param name="serviceType">The type of service.</param>
        public object GetService(Type serviceType) 
        {
            // Services registered on this host win. Otherwise Component.GetService asks the site,
            // which returns null when the host has no site.
            object obj = null;
            if (m_serviceManager != null)  obj = m_serviceManager.GetService(serviceType);
            if (obj != null) return obj;

            return base.GetService(serviceType);
        }
        
        /// <summary>
        /// Raised when a SequenceDefinition is loaded.
        /// </summary>
        public event EventHandler DefinitionLoaded;

        /// <summary>
        /// Raised when a SequenceDefinition is about to be unloaded.
        /// </summary>
        public event EventHandler DefinitionUnloading;

        /// <summary>
        /// Empty until a definition is loaded from a file. CreateDefinition and DeleteDefinition
        /// reset it, and SaveDefinition falls back to it when no file name is given.
        /// </summary>
        private string m_definitionFileName = string.Empty;

        /// <summary>
        /// Retrieve the file name that the definition is loaded from.
        /// </summary>
        public string DefinitionFileName 
        {
            get { return m_definitionFileName; }
        }

        /// <summary>
        /// At most one definition is held. Loading or creating a new one deletes the current
        /// definition first.
        /// </summary>
        private SequenceDefinition m_definition = null;

        /// <summary>
        /// Retrieve the Definition contained by the SequenceHost.
        /// </summary>
        public SequenceDefinition Definition 
        {
            get { return m_definition; }
        }

        /// <summary>
        /// Set by any definition change. While it is true, the state and outcome properties ignore
        /// the old runtime, and Run and Step rebuild the runtime before executing.
        /// </summary>
        private bool m_needRuntimeRefresh = false;

        /// <summary>
        /// Subscribed to DefinitionChanged only after a load or create has finished, so the edits
        /// made while building the definition do not mark the runtime stale.
        /// </summary>
        private void DefinitionChangedEventHandler(object sender, DefinitionChangeEventArgs eventArgs) 
        {
            m_needRuntimeRefresh = true;
        }

        /// <summary>
        /// Load a Definition from a file.
        /// </summary>
        /// <param name="filename"></param>
        public bool LoadDefinition(string filename)
        {
            // An existing definition is dropped first, which raises DefinitionUnloading and
            // disposes the runtime built from it.
            if (m_definition != null)  if (DeleteDefinition() == false)  return false;

            TmComponentDefinition tmComponentDefinition = null;
            SequenceSerializer serializer = null;

            try
            {
                // The file name is recorded before deserializing. The directory is taken so that
                // assemblies sitting next to the sequence file can be loaded.
                m_definitionFileName = filename;
                string definitionDirectory = Path.GetDirectoryName(filename);

                //create out serialization objects;
                serializer = new SequenceSerializer(filename);

                // note this does not actually load the SequenceDefinition as it is just a TmComponentDefinition
                // it loads up the data during the object ctor
                tmComponentDefinition = new TmComponentDefinition();
                // TmComponentDefinition reads the file's data through the serializer during
                // SetObjectData, and the loaded object is exposed through Item.
                tmComponentDefinition.SetObjectData( serializer, 
                    new StreamingContext(StreamingContextStates.All));

                // This is our SequenceDefinition
                m_definition = (SequenceDefinition) tmComponentDefinition.Item;
                // some of the calls during SequenceSerialization automaticalled marked the
                // UndoActionManager dirty
                m_definition.UndoActionManager.Invalidate();
         
                // Loads the DLLs found through the file system crawl from the sequence file's
                // directory, so the types the definition refers to can be resolved.
                LoadAssemblies(definitionDirectory);

                // Adds each property's type to the alternates list. Types that cannot be resolved
                // are skipped by AddTypeAlternate.
                AddTypesFromDefinition();

                // Subscribing after loading keeps the load steps from setting the refresh flag.
                m_definition.DefinitionChanged += new DefinitionChangeEventHandler(DefinitionChangedEventHandler);

                m_needRuntimeRefresh = false;

                // Subscribers see the new Definition and DefinitionFileName, because both are set
                // before the event is raised.
                OnDefinitionLoaded(new System.EventArgs());
            }
            catch (System.Exception e)
            {
                // Any failure becomes a SerializationException that names the file and keeps the
                // original exception as its inner exception. The serializer is still closed in the
                // finally.
                throw new SerializationException(SR.GetString("FileLoadFailed", filename), e );
            }
            finally
            {
                if (serializer != null)
                    serializer.Close();
            }

            return true;
        }

        /// <summary>
        /// Save the current Definition to a file.
        /// </summary>
        /// <param name="filename">An optional new filename for the Definition.</param>
        public bool SaveDefinition(string filename)
        {
            // Without a valid license nothing is written, and the caller gets false. This is the
            // only license gate in this host.
            if (IsValid() == false)  return false;

            //save the current definition to the specified file	
            if (m_definition == null)  return true;

            //get the object to serialize
            try 
            {
                // An empty or null name falls back to the loaded file name. A definition from
                // CreateDefinition has no file name, so saving it without a name returns false.
                if (filename == null || filename.Length == 0) filename = m_definitionFileName;
                if (filename == null || filename.Length == 0) return false;

                // The definition is serialized into memory first. The target file is created only
                // after GetObjectData has succeeded, so a serialization failure leaves an existing
                // file untouched.
                MemoryStream tempStream = new MemoryStream();

                //create out serialization objects;
                SequenceSerializer serializer = new SequenceSerializer(tempStream);
                // The serializer wraps the memory stream and is closed in the finally, whether or
                // not the copy to the file succeeds.
                try 
                {
                    TmComponentDefinition tmComponentDefinition = new TmComponentDefinition();
                    tmComponentDefinition.Item = m_definition;
                    tmComponentDefinition.GetObjectData( serializer, 
                        new StreamingContext(StreamingContextStates.All));
                    serializer.Flush();
                    // Rewinding is needed for the chunked Read loop. The single-write path copies
                    // from the start of the buffer regardless of position.
                    tempStream.Seek( 0, SeekOrigin.Begin);
                    Stream stream = new FileStream(filename, FileMode.Create);
                    // GetBuffer can be longer than the data, so only Length bytes are written.
                    // Content of int.MaxValue bytes or more is copied in chunks of 4096 bytes.
                    if (tempStream.Length < int.MaxValue)
                        stream.Write(tempStream.GetBuffer(), 0, (int)tempStream.Length);
                    else 
                    {
                        int maxBufferSize = 0x1000;
                        int bytesRead = 0;
                        Byte[] buf = new Byte[maxBufferSize];
                        do
                        {
                            bytesRead = tempStream.Read(buf, 0, maxBufferSize);
                            string zzz = System.Text.Encoding.UTF8.GetString(buf, 0, bytesRead);
                            if (bytesRead > 0)
                                stream.Write(buf, 0, bytesRead);
                        } while (bytesRead > 0);
                     }

                    // Closing flushes the file stream and releases the file. FileMode.Create has
                    // already truncated any previous content.
                    stream.Close();
                }
                finally 
                {
                    serializer.Close();
                }
            }
            catch(System.Exception e)
            {
                // Errors from the copy and from opening the file are also reported as a
                // SerializationException, with the target name and the original as the inner
                // exception.
                throw new SerializationException(SR.GetString("FileSaveFailed", filename), e );
            }
            return true;
        }

        /// <summary>
        /// Create a new Definition.
        /// </summary>
        /// <param name="name">Name of the Definition.</param>
        /// <param name="creator">Creator of the Definition.</param>
        /// <param name="description">Description of the Definition.</param>
        /// <param name="keywords">Keywords of the Definition.</param>
        /// <param name="docUrl">URL of the Definition.</param>
        /// <returns></returns>
        public bool CreateDefinition(string name, string creator, string description, string[] keywords, string docUrl) 
        {
            // Same replacement rule as LoadDefinition: the current definition and its runtime are
            // dropped first.
            if (m_definition != null)  if (DeleteDefinition() == false)  return false;

            m_definition = new SequenceDefinition();
            m_definition.Name = name;
            // The type id is the full name of Sequence. That name is what the runtime and
            // serialization use to identify the root item.
            m_definition.TypeId = typeof(Sequence).FullName;
            m_definition.Header.Creator = creator;
            m_definition.Header.Description = description;
            m_definition.Header.Keywords = keywords;
            m_definition.Header.DocumentURL = docUrl;

            // The Application object is created instead of the sequence runtime
            m_definition.Builder.Property.Add("App", typeof(SequenceApplication).FullName, null, Access.Private);

            // A created definition has no file until SaveDefinition is called with a name.
            m_definitionFileName = string.Empty;
            // Clears the modified state left by the header and property setup above.
            m_definition.UndoActionManager.Invalidate();

            m_definition.DefinitionChanged += new DefinitionChangeEventHandler(DefinitionChangedEventHandler);

            // The definition is new, so any existing runtime is already gone and there is nothing
            // stale to rebuild.
            m_needRuntimeRefresh = false;

            OnDefinitionLoaded(new System.EventArgs());
            return true;
        }

        /// <summary>
        /// Delete the current Definition.
        /// </summary>
        public bool DeleteDefinition()
        {
            // Unsubscribing with a new delegate works because delegates compare equal when their
            // target and method match.
            if (m_definition != null) 
            {
                m_definition.DefinitionChanged -= new DefinitionChangeEventHandler(DefinitionChangedEventHandler);
                // Raised before the fields are cleared, so handlers can still read Definition and
                // DefinitionFileName.
                OnDefinitionUnloading(new System.EventArgs());
            }

            m_definition = null;
            m_definitionFileName = string.Empty;

            // The runtime was built from the old definition. It is disposed even when there was no
            // definition.
            DeleteSequenceRuntime();

            // Always returns true. Callers that check its result therefore always proceed.
            m_needRuntimeRefresh = false;
            return true;
        }

        /// <summary>
        /// Validate the Definition.
        /// </summary>
        /// <param name="problems">The List of problems to add to.</param>
        public bool ValidateDefinition(ref ProblemList problems) 
        {
            // With no definition there is nothing to check, and the caller's list is left
            // untouched.
            if (m_definition == null)  return true;

            ProblemList newProblems = m_definition.Validate();		
            ProblemList.Merge(ref problems, newProblems, null );
            // Returns true only when Validate reported no problem list at all. The new problems
            // are merged into the caller's list in either case.
            return (newProblems == null);
        }

        /// <summary>
        /// Raise the DefinitionLoaded event.
        /// </summary>
        private void OnDefinitionLoaded(EventArgs e) 
        {
            // Handlers run synchronously on the thread that loaded or created the definition.
            if (DefinitionLoaded != null)  DefinitionLoaded(this, e);
        }

        /// <summary>
        /// Raise the DefinitionUnloading event.
        /// </summary>
        private void OnDefinitionUnloading(EventArgs e) 
        {
            if (DefinitionUnloading != null)  DefinitionUnloading(this, e);
        }

        /// <summary>
        /// Remove all the Results Listeners.
        /// </summary>
        public void ClearResultsListeners() 
        {
            // Results.Listeners is reached through the Results type, not through the definition or
            // runtime. Each of these listener methods does nothing when that collection is null.
            ResultsListenerCollection listeners = Results.Listeners;
            if (listeners != null && listeners.Count > 0)
                listeners.Clear();
        }

        /// <summary>
        /// Add a results listener.
        /// </summary>
        /// <param name="listener">The listener to add.</param>
        public void AddResultsListener(ResultsListener listener)
        {
            // The listener is added as given. Any handling of duplicates or null is left to the
            // collection.
            ResultsListenerCollection listeners = Results.Listeners;
            if (listeners != null)
                listeners.Add(listener);
        }

        /// <summary>
        /// Remove a results listener.
        /// </summary>
        /// <param name="listener">The listener to remove.</param>
        public void RemoveResultsListener(ResultsListener listener)
        {
            ResultsListenerCollection listeners = Results.Listeners;
            // A null listener is ignored. Removal goes by the listener's Name, not by the
            // instance.
            if (listeners != null && listener != null)
                listeners.Remove(listener.Name);
        }

        /// <summary>
        /// The runtime and the subscriber lists are held separately. Host subscribers are kept in
        /// these fields and forwarded from each runtime, so they stay attached when the runtime is
        /// rebuilt.
        /// </summary>
        SequenceRuntime m_sequenceRuntime = null;
        TmExecutableChildStateChangeEventHandler m_sequenceRuntimeChildStateChanged = null;
        TmExecutableStateChangeEventHandler m_sequenceRuntimeStateChanged = null;
        private bool m_debuggingStateTransitions;

        /// <summary>
        /// Retrieve the state of the runtime.
        /// </summary>
        public TmExecutableState SequenceRuntimeState
        {
            // While a refresh is pending, the old runtime's state is hidden and NotExecuting is
            // reported, even if that runtime has not been rebuilt yet.
            get { return ((m_sequenceRuntime != null && m_needRuntimeRefresh == false) ?  m_sequenceRuntime.State : TmExecutableState.NotExecuting); }
        }

        /// <summary>
        /// Retrieve the outcome of the runtime.
        /// </summary>
        public Outcome SequenceRuntimeOutcome
        {
            // Hidden in the same way as the state: a stale or missing runtime reports Unspecified.
            get { return ((m_sequenceRuntime != null && m_needRuntimeRefresh == false) ?  m_sequenceRuntime.Outcome : Outcome.Unspecified); }
        }

        /// <summary>
        /// Retrieve the Application of the runtime.
        /// </summary>
        public SequenceApplication Application 
        {
            // Unlike state and outcome, this is not hidden while a refresh is pending. It returns
            // the current runtime's application, even if that runtime is stale.
            get { return (m_sequenceRuntime != null) ? m_sequenceRuntime.Application : null; }
        }

        /// <summary>
        /// Notification that the State of a child runtime has changed.
        /// </summary>
        public event TmExecutableChildStateChangeEventHandler SequenceRuntimeChildStateChanged
        {
            // The custom accessors store subscribers on the host. RefreshSequenceRuntime can then
            // swap runtimes without anyone needing to subscribe again.
            add { m_sequenceRuntimeChildStateChanged += value; }
            remove { m_sequenceRuntimeChildStateChanged -= value; }
        }

        /// <summary>
        /// Notification that the State of the runtime has changed.
        /// </summary>
        public event TmExecutableStateChangeEventHandler SequenceRuntimeStateChanged
        {
            add { m_sequenceRuntimeStateChanged += value; }
            remove { m_sequenceRuntimeStateChanged -= value; }
        }

        /// <summary>
        /// Receives the child state changes from the current runtime and passes them on to the
        /// host's subscribers with the original sender and arguments.
        /// </summary>
        private void OnSequenceRuntimeChildStateChanged(object sender, TmExecutableChildStateChangeEventArgs eventArgs)
        {
            if ( m_debuggingStateTransitions )
            {
                string locator = null;
                if ( sender is TmComponent ) locator = (sender as TmComponent).Locator;
                else if ( sender is SequenceItem ) locator = (sender as SequenceItem).Locator;

                if ( eventArgs.ChildObject != null ) locator = ((ITmComponent)eventArgs.ChildObject).Locator;
            }
            // forward event to controls
            if (m_sequenceRuntimeChildStateChanged != null) 
                m_sequenceRuntimeChildStateChanged(sender, eventArgs);
        }

        // State moving from Executing to something that isn't Executing causes our runtime thread to die off.
        private void OnSequenceRuntimeStateChanged(object sender, TmExecutableStateChangeEventArgs eventArgs)
        {
            // Once the runtime is no longer executing, the thread reference is cleared. That is
            // what allows RunSequenceRuntime to start a new run without throwing.
            if(IsSequenceRuntimeRunning() == false) 
            { 
                m_runtimeThread = null;
            }
            // forward event to controls
            if (m_sequenceRuntimeStateChanged != null) 
                m_sequenceRuntimeStateChanged(sender, eventArgs);
        }

        /// <summary>
        /// Refresh the current runtime.  Note: This should not be used
        /// to clear the runtime.  Use ClearSequenceRuntime instead to clear
        /// the current runtime without creating new objects.
        /// </summary>
        public void RefreshSequenceRuntime()
        {
            // the old runtime will be recreated and recalculated
            DeleteSequenceRuntime();

            // Without a definition the host ends up with no runtime. Clear, Resume, Step and Run
            // all check for that case.
            if (m_definition == null) return;

            m_sequenceRuntime = new SequenceRuntime();
            // Both handlers are attached before any run, so the host sees every state change of
            // this runtime.
            m_sequenceRuntime.ChildStateChanged += new TmExecutableChildStateChangeEventHandler(OnSequenceRuntimeChildStateChanged);
            m_sequenceRuntime.StateChanged += new TmExecutableStateChangeEventHandler(OnSequenceRuntimeStateChanged);
            m_sequenceRuntime.Definition = m_definition;            
            // The runtime's locator is the definition name appended to an empty field path, and it
            // is also used as the reporting name.
            m_sequenceRuntime.Locator = ResultsHelper.AppendFieldPath((string)null, Definition.Name);
            m_sequenceRuntime.ReportingName = Definition.Name;
            m_sequenceRuntime.Application.Environment.SequenceFileName = DefinitionFileName;
            // Takes the control remembered from the last RunSequenceRuntime call. It is null if
            // Run has never been called.
            m_sequenceRuntime.Application.Environment.TopLevelControl = m_topLevelControl;

            // The new runtime matches the current definition, so the stale marker is cleared.
            m_needRuntimeRefresh = false;
        }

        /// <summary>
        /// Clears the runtime.   If there is no runtime defined, this will refresh the
        /// runtime once and provide a valid runtime for clearing.
        /// </summary>
        public void ClearSequenceRuntime()
        {
            // Builds a runtime if none exists, so there is something to clear. It still returns
            // quietly when there is no definition.
            if (m_sequenceRuntime == null) RefreshSequenceRuntime();
            if (m_sequenceRuntime == null) return;
            m_sequenceRuntime.Clear(); 
        }

        /// <summary>
        /// Resume the current runtime.  Resume will result in the sequence runtime
        /// executing until it reaches another breakpoint.  Resuming
        /// a sequence runtime is only possible if a sequence runtime has been
        /// executed once and either executed without pausing at breakpoints or 
        /// if it is currently pausing at breakpoints.
        /// </summary>
        public void ResumeSequenceRuntime()
        {
            // A missing runtime is built first. A runtime that has just been built has no run
            // thread, so the method then returns without resuming.
            if (m_sequenceRuntime == null) RefreshSequenceRuntime();
            if (m_sequenceRuntime == null) return;

            //return if there is no runtime thread
            if (m_runtimeThread == null)  return;

            //make sure we are in the Pausing State since you can not resume
            //from any other state
            if (m_sequenceRuntime.State != TmExecutableState.Pausing) 
            {
                // Any state other than Pausing throws. For example, a runtime that is still
                // Executing cannot be resumed.
                throw new ArgumentException(SR.GetString("CannotResumeFromState", m_sequenceRuntime.State.ToString()));
            }
            // Resumes on the existing run thread. No new thread is started here.
            m_sequenceRuntime.Resume(); 
        }

        /// <summary>
        /// Step in, out or over the next or current item in the runtime.
        /// Step will result in the sequence runtime either pausing at a 
        /// defined breakpoint or completing if it needs to step.
        /// </summary>
        /// <param name="stepRequest">The request to issue to the runtime.</param>
        /// <param name="topLevelControl">The control to use as host's display object</param>
        public void StepSequenceRuntime(StepKind stepRequest, Control topLevelControl)
        {
            // A stale runtime is rebuilt before stepping. Stepping after an edit therefore starts
            // from a fresh runtime.
            if((m_sequenceRuntime == null) || (m_needRuntimeRefresh == true))
                RefreshSequenceRuntime();
            if (m_sequenceRuntime == null) return;
            // The step kind is set before resuming or running, so the runtime applies it to the
            // next item it executes.
            m_sequenceRuntime.StepRequested = stepRequest;
            // A paused runtime is resumed on its existing thread. Otherwise a new run starts, and
            // that throws if the previous run thread is still recorded.
            if (m_sequenceRuntime.State == TmExecutableState.Pausing)  
            {
                ResumeSequenceRuntime();
            } 
            else 
            {
                RunSequenceRuntime(topLevelControl);
            }
        }

        /// <summary>
        /// Stop the current execution of the sequence.  If the Sequence 
        /// does not respond, abort the thread the sequence is running on.
        /// </summary>
        /// <param name="callingForm">The calling Form.</param>
        /// <param name="queryStop">Whether to query about stopping or to just stop.</param>
        public bool StopSequenceRuntime(Form callingForm, bool queryStop)
        {
            // Returns true when there is nothing to stop: no runtime, no run thread, or a runtime
            // that is not executing.
            if ((m_sequenceRuntime == null) || (m_runtimeThread == null))
                return true;

            if (m_sequenceRuntime.IsExecuting() == false) 
            {
                return true;
            }

            // When queryStop is false, the dialog is told to stop as soon as it is shown instead
            // of asking the user first.
            StopRuntimeDialog dialog = new StopRuntimeDialog(m_sequenceRuntime);
            dialog.StopOnShow = ! queryStop;

            try 
            {
                DialogResult dlgResult = dialog.ShowDialog(callingForm);
                // Only an OK or Abort result leads to a forced stop. Any other dialog result falls
                // through and returns false.
                if(dlgResult == DialogResult.OK || dlgResult == DialogResult.Abort) 
                {
                    // The thread is aborted only if it is still alive. The reference is cleared in
                    // any case, so a new run can start.
                    if (m_runtimeThread != null && m_runtimeThread.IsAlive)
                        m_runtimeThread.Abort();
                    m_runtimeThread = null;
                    if (m_sequenceRuntime != null && m_sequenceRuntime.IsExecuting()) 
                    {
                        // A synthetic change from the current state to Stopping is sent to the
                        // host's subscribers, because the aborted thread may not report it. The
                        // refresh flag then forces a rebuild before the next run.
                        OnSequenceRuntimeStateChanged(m_sequenceRuntime, new TmExecutableStateChangeEventArgs( (int)m_sequenceRuntime.State, (int)TmExecutableState.Stopping) );
                        m_needRuntimeRefresh = true;
                    }
                    return true;
                }
            } 
            catch (Exception) 
            {
                //the dialog can't be shown if the main form is disposed. 
            }
            // False means the user did not confirm the stop, or the dialog could not be shown, for
            // example because its owner form has been disposed.
            return false;
        }

        /// <summary>
        /// Determine whether the Sequence Runtime is still running.
        /// </summary>
        /// <returns>True if the Sequence Runtime is still running.</returns>
        public bool IsSequenceRuntimeRunning() 
        {
            // Both a run thread and a runtime are needed. A runtime that executes with no recorded
            // thread counts as not running.
            if ((m_runtimeThread == null) || (m_sequenceRuntime == null)) 
            {
                return false;
            }
            return m_sequenceRuntime.IsExecuting();
        }

        /// <summary>
        /// A non-null thread marks a run in progress. It is cleared by the state-change handler or
        /// by StopSequenceRuntime, and RunSequenceRuntime refuses to start while it is set.
        /// </summary>
        private Thread m_runtimeThread = null;
        /// <summary>
        /// Remembered across runtime rebuilds, so that each new runtime's environment gets the same
        /// display control.
        /// </summary>
        private Control m_topLevelControl = null;

        /// <summary>
        /// Run the current runtime.  Running a sequence runtime 
        /// will clear the sequence runtime, execute the runtime
        /// and pause at breakpoints if defined.  Once a Sequence
        /// Runtime has begun running, the runtime
        /// can be paused by stepping or resume on breakpoint.
        /// </summary>
        /// <param name="topLevelControl">The control to use as host's display object.</param>
        public void RunSequenceRuntime(Control topLevelControl)
        {
            // Creating the runtime before storing the control means a first-time refresh still
            // sees the previous control. The control is assigned again before the thread starts.
            if (m_sequenceRuntime == null) RefreshSequenceRuntime();
            m_topLevelControl = topLevelControl;

            // don't start a new sequence if the current one is not dead
            if (m_runtimeThread != null) 
            { 
                // Throws when the previous run's thread reference is still set, including while a
                // run is paused at a breakpoint.
                throw new ApplicationException("The Sequence is still running");
            }
            
            // Rebuilds the runtime if the definition changed since it was built. The rebuild picks
            // up the control stored above.
            if (m_needRuntimeRefresh) RefreshSequenceRuntime();
            
            if (m_sequenceRuntime != null) 
            {
                // Application resolves to the current runtime's application. The control is set
                // again here because the runtime may not have been rebuilt in this call.
                Application.Environment.TopLevelControl = topLevelControl;
                m_runtimeThread = new Thread(new ThreadStart(RunSequenceRuntimeThreaded));
                m_runtimeThread.Name = SequenceRuntimeThreadName;
                // A background thread does not keep the process alive if the application exits
                // during a run.
                m_runtimeThread.IsBackground = true;
                m_runtimeThread.Start();
            }
        }


        /// <summary>
        /// Runs the Sequence in a separate thread.
        /// </summary>
        private void RunSequenceRuntimeThreaded() 
        {
            //set the policy evaluation to Normal for the runtime
            PolicyOverride policyOverride = null;

            try 
            {
                // The policy override is active only for the duration of Run, and the finally
                // resets it even when Run throws or the thread is aborted.
                policyOverride = new PolicyOverride("Normal", true);
                m_sequenceRuntime.Run();
            } 
            catch (ThreadAbortException) 
            {
                //the thread is being canceled or stopped
                return;
            }

            catch (Exception exception) 
            {
                //pass on exception to opening thread
                if (RuntimeThreadExceptionDetected != null)  
                {
                    // Run failures are reported through RuntimeThreadExceptionDetected on the
                    // runtime thread, not on the thread that called RunSequenceRuntime. Without a
                    // subscriber the exception is not rethrown and the thread simply ends.
                    RuntimeThreadExceptionDetected(this, 
                        new RuntimeThreadExceptionEventArgs(null, exception, 
                        false));
                }
                else 
                {
                    string optException = "\r\nException: " + exception.Message; 
                    string optStackTrace = exception.StackTrace; 
                    while (exception.InnerException != null)
                    {
                        optException += "\r\n  " + exception.InnerException.Message;
                        exception = exception.InnerException;
                    }
                    optException += "\r\n\r\nStackTrace: \r\n" + optStackTrace;
                }
            } 
            finally 
            {
                //return the policy evaluation back to Prohibitted for the runtime
                if (policyOverride != null)
                    policyOverride.Reset();
            }
        }

        /// <summary>
        /// Notification when exception is thrown on non-main thread.
        /// </summary>
        public event RuntimeThreadExceptionEventHandler RuntimeThreadExceptionDetected;
        
        /// <summary>
        /// Remove the sequence runtime.
        /// </summary>
        public void DeleteSequenceRuntime()
        {
            // Handlers are removed before Dispose, so events raised while the runtime shuts down
            // do not reach the host's subscribers. The run thread reference is not touched here.
            if (m_sequenceRuntime != null) 
            {
                m_sequenceRuntime.ChildStateChanged -= new TmExecutableChildStateChangeEventHandler(OnSequenceRuntimeChildStateChanged);
                m_sequenceRuntime.StateChanged -= new TmExecutableStateChangeEventHandler(OnSequenceRuntimeStateChanged);
                m_sequenceRuntime.Dispose();
            }

            m_sequenceRuntime = null;
        }

        /// <summary>
        /// Computed once and then kept for the life of the process. The empty string marks the
        /// value as not yet computed.
        /// </summary>
        private static string m_samplesDirectory = string.Empty;

        /// <summary>
        /// Gets the path to the samples directory from the registry
        /// If the key is not found, a path is returned that may not be a real path
        /// The path returned should be of the directory where the samples reside
        /// e.g. "c:\\program files\\Agilent\\" 
        /// </summary>
        public static string SamplesDirectory
        {
            get
            {
                // The first call reads the install directory from the local machine hive and
                // appends "Samples". If that is not set or does not exist, fixed fallback paths
                // are tried in turn.
                if (m_samplesDirectory == string.Empty)
                {
                    lock (m_samplesDirectory)
                    {
                        // OpenSubKey returns null when the versioned key does not exist. The code
                        // below then goes straight to the fallbacks.
                        RegistryKey baseKey = WinRegistry.LocalMachine.OpenSubKey(GetSubKeyName());

                        try
                        {
                            Object value = null;
                            if (baseKey != null)
                            {
                                value = baseKey.GetValue(c_installDirectory);
                                // Only a non-empty string value is used. Other value kinds are
                                // ignored and lead to the fallbacks.
                                if ((value is string) && ((string)value != string.Empty))
                                {
                                    m_samplesDirectory = Path.Combine((string)value, "Samples");
                                }
                            }
                        }
                        finally
                        {
                            if (baseKey != null)
                                baseKey.Dispose();
                        }
                        if (m_samplesDirectory.Length == 0)
                        {
                            m_samplesDirectory = @"Z:\swoosh\Samples\TestAutomator";
                        }
                        // Each fallback replaces the previous one only when the previous directory
                        // does not exist on disk.
                        if (! Directory.Exists(m_samplesDirectory))
                        {
                            m_samplesDirectory = @"T:\Samples\TestAutomator";
                        }
                        if (! Directory.Exists(m_samplesDirectory))
                        {
                            // The last fallback is built with the two-part assembly version and is
                            // used without checking that it exists.
                            m_samplesDirectory = @"C:\Program Files\Agilent\" +  "Test Automator " +
                                typeof(SequenceHost).Assembly.GetName().Version.ToString(2) + "\\Samples";
                        }
                    }
                }
                return m_samplesDirectory;
            }
        }

        /// <summary>
        /// Get the directory where Sequences should load or save user assemblies.
        /// </summary>
        public static string DefaultAssemblyDir
        {
            get
            {
                // The getter and the setter lock on the same object. The getter calls the setter
                // while holding the lock, which works because monitors can be entered again by the
                // same thread.
                lock (c_definitionsDirectory)
                {
                    // If the key doesn't exist, it returns our default
                    RegistryKey baseKey = WinRegistry.CurrentUser.OpenSubKey(GetSubKeyName());
                    try
                    {
                        // Check for invalid entry in the registry
                        Object value = null;
                        if (baseKey != null)
                        {
                            value = baseKey.GetValue(c_definitionsDirectory);
                            // A non-empty string value is returned as it is, without checking that
                            // the directory exists.
                            if ((value is string) && ((string)value != string.Empty))
                            {
                                return (string)value;
                            }
                        }

                        // for now, until we have a way to set this, or until
                        // we get a tool where we set/get our directory info, we'll
                        // just use the My Documents directory.
                        string defAssemblyDir =
                            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), SR.GetString("SequencesDirectoryName"));

                        if (!Directory.Exists(defAssemblyDir))
                        {
                            Directory.CreateDirectory(defAssemblyDir);
                            Directory.CreateDirectory(Path.Combine(defAssemblyDir, "Bin"));
                        }
                        // stash our definition in our registry
                        if (baseKey != null)
                        {
                            DefaultAssemblyDir = defAssemblyDir;
                        }
                        return defAssemblyDir;
                    }
                    finally
                    {
                        if (baseKey != null)
                            baseKey.Dispose();
                    }
                }
            }
            set
            {
                lock (c_definitionsDirectory)
                {
                    // CreateSubKey opens the key for writing and creates it if needed. That is why
                    // the setter can store the value when the getter found no key.
                    RegistryKey baseKey = WinRegistry.CurrentUser.CreateSubKey(GetSubKeyName());
                    try
                    {
                        if (baseKey != null)
                            baseKey.SetValue(c_definitionsDirectory, value);
                    }
                    finally
                    {
                        if (baseKey != null)
                            baseKey.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Get the directory where Sequences should be saved.
        /// </summary>
        public static string UserSequencesDirectory
        {
            // Same value as DefaultAssemblyDir, so sequences and user assemblies share one
            // directory.
            get { return DefaultAssemblyDir; }
        }

        private static string GetSubKeyName()
        {
            // Path.Combine here builds a registry path. For example, version 3.1 gives the
            // sequencing subkey followed by a backslash and "3.1".
            string version = typeof(SequenceHost).Assembly.GetName().Version.ToString(2);
            return Path.Combine(c_sequencingSubKey, version);
        }

        /// <summary>
        /// Load assemblies from a directory.
        /// </summary>
        /// <param name="assemblyDir">The directory to load assemblies from.</param>
        public void LoadAssemblies(string assemblyDir)
        {
            // Only files with the "dll" extension are passed on. Each one is handed to
            // LoadUserAssembly through the crawler callback.
            string[] paths = new string[] { assemblyDir };
            string[] fileExtensions = new string[] { "dll" };

            FileSystemCrawler fseCrawler = new FileSystemCrawler();
            fseCrawler.Crawl(paths, fileExtensions, new FileSystemCrawler.CrawlerCallBack(LoadUserAssembly));
        }

        #region Assembly Resolution Methods

        /// <summary>
        /// An assembly with the same full name that is already loaded is returned instead of
        /// loading a second copy.
        /// </summary>
        internal static Assembly LoadAssembly(FileInfo file)
        {
            AssemblyName name = AssemblyName.GetAssemblyName(file.FullName);
            if (name == null) return null;

            Assembly[] loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly loadedAssembly in loadedAssemblies)
            {
                if (loadedAssembly.FullName == name.FullName)
                {
                    return loadedAssembly;
                }
            }

            Assembly result = null;

            string dirPath = file.DirectoryName;
            string appPath = AppDomain.CurrentDomain.BaseDirectory;
            int pathTest = dirPath.IndexOf(appPath);
            // Files outside the application base are loaded by code base. Files under it are
            // loaded by name after their folder is added to the private probing path.
            if (pathTest != 0)
            {
                // Load assemblies outside of the application domain using the 
                // full codebase.  The codebase should be absolute and will
                // not work with assemblies stored internally within Visual Studio.NET.
                name.CodeBase = @"file://" + file.FullName;
                // Setting the code base lets Assembly.Load find the file at its absolute path
                // instead of probing the application folders.
                result = Assembly.Load(name);
            }
            else
            {
                // if the directory we're currently in is a subdirectory of the
                // AppDomain's current base directory ( the application's directory )
                // append it on to the list of search paths
                dirPath = dirPath.Substring(appPath.Length);
                string privatePath = AppDomain.CurrentDomain.RelativeSearchPath;

                // no private path, set up sysbin as base if it doesn't already exist
                if (privatePath == null || privatePath.Length == 0)
                {
                    // When there is no private path yet, "sysbin" is added first, so the later
                    // substring test has a non-null path to search.
                    AppDomain.CurrentDomain.AppendPrivatePath("sysbin");
                    privatePath = AppDomain.CurrentDomain.RelativeSearchPath;
                }

                // Strips a leading separator, which is left over when the base directory has no
                // trailing backslash.
                if(dirPath[0] == '\\')
                {
                   dirPath = dirPath.Substring(1);
                }
                // dirPath appears not to be a private path, add it
                if (privatePath.IndexOf(dirPath) < 0 )
                {
                    AppDomain.CurrentDomain.AppendPrivatePath(dirPath);
                }
                string friendlyName = file.Name;
                string ext = file.Extension;

                // The extension is cut off to get the simple name for Load. For example, "Foo.dll"
                // becomes "Foo".
                if (ext != string.Empty)
                    friendlyName = friendlyName.Substring(0, friendlyName.IndexOf(ext));

                result = AppDomain.CurrentDomain.Load(friendlyName);
            }

            return result;
        }

        /// <summary>
        /// FileSystemElementEx.CrawlerCallBack Delegate - Called for each assembly located.
        /// </summary>
        /// <param name="file">The FileInfo describing the file located.</param>
        /// <returns>True when the assembly was loaded, false when it was skipped.</returns>
        private bool LoadUserAssembly(System.IO.FileInfo file)
        {
            // Excluded files are reported as handled (true), the same as a successful load.
            if (ExcludeAssembly(file))
            {
                return true;
            }
            
            try
            {
                // load the assembly into the sequencing appdomain
                Assembly foundAssembly = LoadAssembly(file);

                // provide the left type dropdown list with the 
                // finetuned types found
                if (foundAssembly != null && m_addAssemblyTypes == true)
                {
                    Type[] exportedTypes = foundAssembly.GetExportedTypes();
                    foreach (Type exportedType in exportedTypes)
                    {
                        if (ExcludeType(exportedType) == false)
                        {
                            // Each exported type that is not excluded is added once on its own,
                            // and once for each interface it implements that is not excluded.
                            AddTypeAlternate(exportedType.FullName, string.Empty);
                        }

                        Type[] interfaceTypes = exportedType.GetInterfaces();
                        foreach (Type interfaceType in interfaceTypes)
                        {
                            if (ExcludeType(interfaceType) == false)
                            {
                                // For example, a class Meter implementing IDisposable and IMeter
                                // gives entries for Meter and for Meter with IMeter.
                                // System.IDisposable is skipped by ExcludeType.
                                AddTypeAlternate(exportedType.FullName, interfaceType.FullName);
                            }
                        }
                    }
                }

                if (foundAssembly != null)
                    m_typeSourceAssemblies[foundAssembly.FullName] = foundAssembly;
            }
            catch (Exception optException)
            {
                // A failure is traced together with every inner exception message, and the method
                // returns false.
                Trace.WriteLine(SR.GetString("FileLoadFailed", file.FullName));
                while (optException != null)
                {
                    Trace.WriteLine(string.Format("  Exception: {0}", 
                        optException.Message));
                    optException = optException.InnerException;
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Keyed by Label. The SortedList keeps the entries in label order, and GetTypeAlternate
        /// and FindTypeViaDialog work with indexes into that order.
        /// </summary>
        private SortedList m_typeAlternates = new SortedList();
        /// <summary>
        /// Keyed by assembly full name. GetReferenceAssembly indexes into it in full-name order.
        /// </summary>
        private SortedList m_typeSourceAssemblies = new SortedList();
        
        #endregion

        /// <summary>
        /// Read by LoadUserAssembly to decide whether loaded assemblies also contribute type
        /// alternates.
        /// </summary>
        private bool m_addAssemblyTypes = true;
        /// <summary>
        /// Keyed by the hash code of an AssemblyName. It is filled by
        /// ITypeResolutionService.ReferenceAssembly.
        /// </summary>
        private Hashtable m_referencedAssemblies = new Hashtable();
        private void LoadReferenceAssemblies()
        {
            // Turned off while the bin folders and configured references are loaded, and turned
            // back on at the end, so only later loads fill the alternates list.
            m_addAssemblyTypes = false;
            // load all the dlls in the definitionn bin
            LoadAssemblies(DefaultAssemblyDir + "\\bin");
            // load all the dlls in the sample bin folder
            string path = SequenceHost.SamplesDirectory + "\\Bin";
            // The samples bin is loaded after the user bin. An assembly already loaded from the
            // user bin with the same full name is returned from the loaded list.
            LoadAssemblies(path);


            string assemblyName = string.Empty;
            // Entries with no dictionary or an empty "value" are skipped. Load failures are traced
            // and do not stop the loop.
            IDictionary variableTypes = (IDictionary)ConfigurationData.GetData(this, s_ReferenceSectionName, typeof(IDictionary));
            if (variableTypes != null)
            {
                foreach (DictionaryEntry entry in variableTypes)
                {
                    assemblyName = string.Empty;
                    IDictionary values = entry.Value as IDictionary;
                    if (values != null)
                        assemblyName = values[s_referenceAssemblyName] as string; 

                    if ((assemblyName != null) && (assemblyName.Length > 0))
                    {
                        try
                        {
                            Assembly referencedAssembly = AppDomain.CurrentDomain.Load(assemblyName);
                            if (referencedAssembly != null)
                                m_typeSourceAssemblies[referencedAssembly.FullName] = referencedAssembly;
                        }
                        catch (Exception optException)
                        {
                            Trace.WriteLine(string.Format("Assembly load failed for {0}.", assemblyName));
                            while (optException != null)
                            {
                                Trace.WriteLine(string.Format("  Exception: {0}", 
                                    optException.Message));
                                optException = optException.InnerException;
                            }
                        }
                    }
                }
            }

            // Every assembly that was referenced is loaded and recorded as a type source. A
            // failure is ignored, and the assembly can still be loaded later.
            foreach (object each in m_referencedAssemblies)
            {
                AssemblyName assemName = (AssemblyName)each;
                try
                {
                    Assembly referencedAssembly = AppDomain.CurrentDomain.Load(assemName);
                    if (referencedAssembly != null)
                        m_typeSourceAssemblies[referencedAssembly.FullName] = referencedAssembly;
                }
                catch (Exception)
                {
                    //The assembly will still be loaded if 
                    //the user selects it from the variable type editor dialog.
                }
            }
            m_addAssemblyTypes = true;
        }        

        /// <summary>
        /// Guards against re-entry. Loading inside the resolver can raise the resolve event again,
        /// and a nested call then returns null at once.
        /// </summary>
        bool m_resolvingAssembly = false;
        internal Assembly AssemblyResolver(object sender, ResolveEventArgs args)
        {
            // A null result tells the runtime that this handler could not supply the assembly.
            if (m_resolvingAssembly) return null;

            string name = args.Name;
            try
            {
                m_resolvingAssembly = true;
                AppDomain currentDomain = (AppDomain)sender;
                // name contains version info, remove that behind the first ','
                if (name.IndexOf(',') > 0)
                    name = name.Substring(0,name.IndexOf(','));
                
                // Requests for satellite ".resources" assemblies are not searched for.
                if (name.EndsWith(".resources"))
                    return null;
                // first search the definition directory.
                string optAssemblyPath = string.Empty;
                optAssemblyPath = FindFilePath(DefaultAssemblyDir, name, "dll");
                if (optAssemblyPath.Length == 0)
                {	//search the default sample directory
                    optAssemblyPath = FindFilePath(SamplesDirectory, name, "dll");
                }
                if (optAssemblyPath.Length == 0)
                {	//search the current directory
                    optAssemblyPath = FindFilePath(System.Environment.CurrentDirectory, name, "dll");
                }
                if (optAssemblyPath.Length > 0)
                {
                    Assembly assemblyToLoad = null;
                    AssemblyName foundAssemblyName = AssemblyName.GetAssemblyName(optAssemblyPath);
                    // Loading by code base from the found path avoids probing, which has already
                    // failed for this name.
                    foundAssemblyName.CodeBase = @"file://" + optAssemblyPath;
                    assemblyToLoad = Assembly.Load(foundAssemblyName);
                    return assemblyToLoad;
                }
            }
            catch (Exception)
            {
                // since these exceptions are handled as a normal situation of finding the assembly
                // writing this will be too much information
            }
            finally
            {
                // The guard is cleared on every exit path, including the early return for resource
                // assemblies.
                m_resolvingAssembly = false;
            }
            return null;
        }

        internal static string FindFilePath(string directoryName, string fileName, string fileExtension)
        {
            // A directory that does not exist gives an empty result instead of an exception.
            if (! Directory.Exists(directoryName))
            {
                return string.Empty;
            }
            DirectoryInfo dirInfo = new DirectoryInfo(directoryName);
            return FindFilePath(dirInfo, fileName, fileExtension);
        }

        /// <summary>
        /// A depth-first search. The files of a directory are checked before its subdirectories,
        /// and the name comparison is exact and case-sensitive.
        /// </summary>
        internal static string FindFilePath(DirectoryInfo directory, string fileName, string fileExtension)
        {
            // The wildcard only narrows the listing. The exact name comparison below decides the
            // match.
            FileInfo[] files = directory.GetFiles("*." + fileExtension);
            string searchFor = fileName + "." + fileExtension;
            foreach (FileInfo file in files)
            {
                if (file.Name == searchFor)
                {
                    return file.FullName;
                }
            }
            // The first subdirectory tree that contains the file wins. Later subdirectories are
            // not searched.
            DirectoryInfo[] subDirs = directory.GetDirectories();
            foreach (DirectoryInfo subDir in subDirs)
            {
                string filePath = FindFilePath(subDir, fileName, fileExtension);
                if (filePath.Length > 0)
                {
                    return filePath;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Filter out model assemblies
        /// </summary>
        ///  <param name="file">info on the file</param>
        /// <returns>true if file should be ignored</returns>
        private bool ExcludeAssembly(FileInfo file)
        {
            // A file that no longer exists is treated as excluded, so LoadUserAssembly skips it.
            if (!file.Exists)
            {
                return true;
            }

            string fileName = file.Name;
            
            // The file name is excluded if it matches any of the fixed prefix patterns or equals
            // any of the listed names.
            bool[] conditionArray = {    Regex.Match(fileName, @"^Agilent\.TMFramework\.ComponentModel").Success,
                                         Regex.Match(fileName, @"^Microsoft\.").Success,
                                         Regex.Match(fileName, @"^mscorlib\.").Success,
                                         Regex.Match(fileName, @"^System\.").Success,
                                         fileName.CompareTo("mscorlib") == 0,
                                         fileName.CompareTo(string.Empty) == 0,
                                         fileName.CompareTo("System") == 0,
                                         fileName.CompareTo("Accessibility") == 0,
                                         fileName.CompareTo("ADODB") == 0,
                                         fileName.CompareTo("VSLangProj") == 0,
                                         fileName.CompareTo("stdole") == 0,
                                         fileName.CompareTo("Office") == 0,
                                         fileName.CompareTo("EnvDTE") == 0,
                                         fileName.CompareTo("Extensibility") == 0 };
            
            // Returns true on the first condition that holds. Every condition has already been
            // evaluated while the array was built.
            for (int index = 0; index < conditionArray.GetLength(0); index++)
            {
                if (conditionArray[index])
                {
                    return true;
                }
            }
            
            return false;
        }
        #region Resolution methods

        /// <summary>
        /// Create an instance of an object matching the given id.  If
        /// instance is a component, it is sited.
        /// </summary>
        /// <param name="typeId">Full type name to create an instance of.</param>
        /// <param name="sited">Whether to add to the SequenceHost container.</param>
        /// <returns>Object created.</returns>
        /// <remarks>Returns null if no instance matching the id is found.</remarks>
        public object CreateInstance(string typeId, bool sited) 
        {
            // Type names are resolved through SequenceDefinition.GetType. A name that cannot be
            // resolved gives null instead of an exception.
            Type type = SequenceDefinition.GetType(typeId);
            if (type == null)  return null;

            // A public parameterless constructor is required. Activator.CreateInstance throws when
            // the type has none.
            object newInstance = Activator.CreateInstance(type);
            if (sited && (newInstance is IComponent)) 
            {
                // A component goes into the host's container when there is one. Otherwise the host
                // sites it directly, unless the component already has a site.
                if (Container != null) 
                {
                    Container.Add((IComponent)newInstance);
                } 
                else if (((IComponent)newInstance).Site == null) 
                {
                    ((IComponent)newInstance).Site = this;
                }
            }
            return newInstance;
        }

        /// <summary>
        /// Create an instance of an object matching the given id.  If 
        /// instance is a component, it is sited.
        /// </summary>
        /// <param name="typeId">Full type name to create an instance of.</param>
        /// <returns>Object created.</returns>
        /// <remarks>Returns null if no instance matching the id is found.</remarks>
        public object CreateInstance(string typeId) 
        {
            // Same as the two-argument overload, but the instance is never sited.
            return CreateInstance(typeId, false);
        }

        /// <summary>
        /// Create an instance of an object matching the given type.
        /// </summary>
        /// <param name="instanceType">Type to create an instance of.</param>
        /// <returns>Object created.</returns>
        /// <remarks>Returns null if no instance matching the id is found.</remarks>
        public object CreateInstance(Type instanceType) 
        {
            // Unlike the string overloads, this one has no null result for an unknown type. The
            // Type is used directly.
            return Activator.CreateInstance(instanceType);
        }
        #endregion

        #region ITypeResolutionService Members

        Assembly ITypeResolutionService.GetAssembly(AssemblyName name)
        {
            // Loads through the current AppDomain, so the AssemblyResolver hook takes part when
            // normal probing fails.
            return AppDomain.CurrentDomain.Load(name);
        }

        Assembly ITypeResolutionService.GetAssembly(AssemblyName name, bool throwOnError)
        {
            // When throwOnError is false, a null result is returned to the caller instead of
            // raising the FileLoadException.
            Assembly assembly = AppDomain.CurrentDomain.Load(name);
            if (assembly == null)
            {
                if (throwOnError)
                {
                    throw new FileLoadException(SR.GetString("AssemblyNotFound", name));
                }
            }
            return assembly;
        }


        string ITypeResolutionService.GetPathOfAssembly(AssemblyName name)
        {
            // Uses the non-throwing overload and maps a missing assembly to an empty path.
            Assembly assembly = ((ITypeResolutionService)this).GetAssembly(name, false);
            return (assembly != null) ? assembly.Location : "";
        }


        /// <summary>
        /// Loaded assemblies are searched first, because Type.GetType with a name that is not
        /// assembly-qualified only looks in the calling assembly and the core library. The first
        /// assembly in load order that defines the name wins.
        /// </summary>
        Type ITypeResolutionService.GetType(string name)
        {        
            Type foundType = null;

            // GetType doesn't search the AppDomain, default to your configured assemblies first
            Assembly[] loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();

            foreach (Assembly loadedAssembly in loadedAssemblies)
            {
                foundType =  loadedAssembly.GetType(name);
                if (foundType != null)
                    return foundType;
            }
            // Used only when no loaded assembly has the type. It returns null when nothing is
            // found.
            return Type.GetType(name);
        }

        Type ITypeResolutionService.GetType(string name, bool throwOnError)
        {
            Type foundType = null;

            // GetType doesn't search the AppDomain, default to your configured assemblies first
            Assembly[] loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();

            foreach (Assembly loadedAssembly in loadedAssemblies)
            {
                foundType =  loadedAssembly.GetType(name);
                if (foundType != null)
                    return foundType;
            }

            // Only this final fallback can throw. The scan above never does.
            return Type.GetType(name, throwOnError);
        }

        Type ITypeResolutionService.GetType(string name, bool throwOnError, bool ignoreCase)
        {
            Type foundType = null;

            // GetType doesn't search the AppDomain, default to your configured assemblies first
            Assembly[] loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();

            foreach (Assembly loadedAssembly in loadedAssemblies)
            {
                // Case-insensitive matching is applied in the scan too. Errors are suppressed
                // there, so only the final Type.GetType honors throwOnError.
                foundType =  loadedAssembly.GetType(name, false, ignoreCase);
                if (foundType != null)
                    return foundType;
            }

            return Type.GetType(name, throwOnError, ignoreCase);
        }

        void ITypeResolutionService.ReferenceAssembly(AssemblyName name)
        {
            // A null name is ignored.
            if (name == null) return;

            // if this assembly doesn't exist or wasn't what we found before
            AssemblyName assemblyName = m_referencedAssemblies[name.GetHashCode()] as AssemblyName;
            // Stored under its hash code. A different name with the same hash code replaces the
            // earlier entry.
            if (!name.Equals(assemblyName))
            {
                m_referencedAssemblies[name.GetHashCode()] = name;
            }
        }

        #endregion

        #region Sequence NamespaceNameTypeAlternates

        /// <summary>
        /// Get the number of NamespaceNameTypeAlternates.
        /// </summary>
        /// <returns>The number of NamespaceNameTypeAlternates.</returns>
        public int GetTypeAlternatesCount() 
        {
            // The count is over distinct labels, which GetTypeAlternate accepts as an index range.
            return m_typeAlternates.Count;
        }

        /// <summary>
        /// Add a NamespaceNameTypeAlternate by browsing for one.
        /// </summary>
        /// <returns>The index of the NamespaceNameTypeAlternate added.</returns>
        public int FindTypeViaDialog() 
        {
            // The dialog is given this host, so it can list its type-source assemblies and
            // alternates.
            using( TypeDialog dialog = new TypeDialog() )
            {
                dialog.SequenceHost = this;

                if (dialog.ShowDialog() == DialogResult.OK)	
                {
                    TypeAlternate typeAlternate = new TypeAlternate();
                    typeAlternate.ClassId = dialog.TypeFullName;
                    typeAlternate.InterfaceId = string.Empty;
                    // Added with an empty interface. Adding can change the label when it clashes
                    // with another class, so the index is looked up with the final label.
                    AddTypeAlternate(typeAlternate);
                    // If an identical entry already existed, nothing is added, and the index of
                    // that existing entry is returned.
                    return m_typeAlternates.IndexOfKey(typeAlternate.Label);
                }
            }
            // -1 means the dialog was cancelled.
            return -1;
        }

        /// <summary>
        /// Get a NamespaceNameTypeAlternate at the given index.
        /// </summary>
        /// <param name="index">The index of the NamespaceNameTypeAlternate.</param>
        /// <returns>The NamespaceNameTypeAlternate.</returns>
        public TypeAlternate GetTypeAlternate(int index) 
        {
            // An out-of-range index gives null instead of an exception.
            if (index < 0 || index >= m_typeAlternates.Count)  return null;
            return (TypeAlternate)m_typeAlternates.GetByIndex(index);
        }

        /// <summary>
        /// Add a NamespaceNameTypeAlternate.
        /// </summary>
        /// <param name="classId">The class name of the type alternate.</param>
        /// <param name="interfaceId">The interface name of type alternate.</param>
        public void AddTypeAlternate(string classId, string interfaceId) 
        {
            // A class that cannot be resolved is ignored silently. A null interface is stored as
            // empty text.
            System.Type classType = SequenceDefinition.GetType(classId);
            if (classType == null)  return;

            TypeAlternate typeAlternate = new TypeAlternate();
            typeAlternate.ClassId = classId;
            if (interfaceId != null) 
            {
                typeAlternate.InterfaceId = interfaceId;
            } 
            else 
            {
                typeAlternate.InterfaceId = string.Empty;
            }
            AddTypeAlternate(typeAlternate);
        }

        private void AddTypeAlternate(TypeAlternate typeAlternate) 
        {
            // A null alternate is ignored.
            if (typeAlternate == null)  return;

            // The lookup key is the short label. A clash with a different class switches the new
            // entry to its full-name label before it is stored.
            TypeAlternate existingTypeAlternate = m_typeAlternates[typeAlternate.Label] as TypeAlternate;
            if (existingTypeAlternate != null) 
            {
                // if we find the same label, but a different class we need to add in the full name.
                // if we find the same label and the same interface, stop adding the duplicates.
                if (existingTypeAlternate.ClassId != typeAlternate.ClassId) 
                {
                    typeAlternate.LabelUsesFullName = true;
                } 
                else if (existingTypeAlternate.InterfaceId == typeAlternate.InterfaceId)
                {
                    // The same class with the same interface is a duplicate and is not added
                    // again.
                    return; 
                }
            }
            // In the other cases the entry is stored under its current label, replacing any entry
            // already stored under that label.
            m_typeAlternates[typeAlternate.Label] = typeAlternate;
        }

        #endregion

        #region Sequence Configuration Methods
        //Adding settings pulled from custom configuration settings in the sequenceHost config file
        private void AddConfigurationUsableTypes() 
        {
            string valueString = string.Empty;

            // When the section is missing, the built-in defaults are used, so the standard
            // variable types are always offered.
            IDictionary variableTypes = (IDictionary)ConfigurationData.GetData(this, s_usableTypesSectionName, typeof(IDictionary));
            if (variableTypes == null)
                variableTypes = InitialVariableTypesConfigurationSettings();

            if (variableTypes != null)
            {
                foreach (DictionaryEntry entry in variableTypes)
                {
                    IDictionary values = entry.Value as IDictionary;
                    if (values != null)
                    {
                        valueString = values[s_usableTypeTypeName] as string;
                        // A type that cannot be resolved is skipped with a trace line. Nothing is
                        // added for it.
                        Type valueAsType = SequenceDefinition.GetType(valueString);
                        if (valueAsType != null) 
                        {
                            string asString = values[s_usableTypeAsTypeName] as string;
                            if (asString == null)
                                asString = string.Empty;
                            if (asString.Length > 0)
                            {
                                // The configured interface name is matched with GetInterface. For
                                // example, "IDisposable" on a type implementing it becomes
                                // "System.IDisposable".
                                Type interfaceType = valueAsType.GetInterface(asString);
                                // if we did not find the interface that we 
                                // intentionally wanted to target, keep going
                                if (interfaceType == null)
                                {
                                    // If the interface is not found, the configured text is kept
                                    // as it is and the alternate is still added.
                                    Trace.WriteLine(string.Format("Could not find interface '{0}' for type '{1}'", asString, valueString));
                                }
                                else 
                                {
                                    asString = interfaceType.FullName;
                                }
                            }
                            AddTypeAlternate(valueAsType.FullName, asString);
                        }
                        else if (valueString.Length > 0)
                        {
                            Trace.WriteLine(string.Format("Could not create type '{0}'.", valueString));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each property's type id is offered as a variable type. Type ids that cannot be resolved
        /// are dropped by AddTypeAlternate.
        /// </summary>
        private void AddTypesFromDefinition() 
        {
            // Add the external types from the Definition
            if (Definition == null || Definition.Properties == null) return ;
            
            foreach (PropertyDefinition propertyDefinition in Definition.Properties)
            {
                AddTypeAlternate(propertyDefinition.TypeId, string.Empty);
            }
        }

        internal static bool ExcludeType(Type type)
        {
            // String is checked first, so it is kept even though its name starts with "System.".
            if (type == typeof(string)) return false;
            // Primitive types are excluded, so for example int is never offered from user
            // assemblies.
            if (type.IsPrimitive) return true;
            string nameSpace = type.FullName;
            // Any type whose full name starts with "System." is excluded. For example,
            // System.DateTime is skipped.
            if (nameSpace.IndexOf("System.") == 0) return true;
            // The framework's own component-model types are excluded, the same as their assemblies
            // in ExcludeAssembly.
            if (Regex.Match(nameSpace, @"^Agilent\.TMFramework\.ComponentModel").Success)
                return true;
            return false;
        }

        internal Assembly GetReferenceAssembly(int index)
        {
            // An out-of-range index gives null.
            if (index < 0 || index >= m_typeSourceAssemblies.Count)
                return null;
            return m_typeSourceAssemblies.GetByIndex(index) as Assembly;
        }

        internal int GetReferenceAssemblyCount()
        {
            return m_typeSourceAssemblies.Count;
        }

        #endregion

        #region Sequence Content Kinds

        /// <summary>
        /// Built on first access and then reused. Later configuration changes are not seen.
        /// </summary>
        private static SequenceContentKind[] m_sequenceContentKinds = null;

        /// <summary>
        /// Get an enumeration of SequenceContentKinds supported by the SequenceHost.
        /// </summary>
        public static SequenceContentKind[] SequenceContentKinds 
        {
            get 
            {
                // check if we already have this list loaded.
                if (m_sequenceContentKinds != null) return m_sequenceContentKinds;

                // no- new up some content kinds
                ArrayList newKinds = new ArrayList();

                SequenceContentKind kind = null;
                // Resource names are rooted at this namespace plus ".Images.", so "Variable.bmp"
                // must be an embedded resource under that namespace's Images folder.
                string imagePathRoot = typeof(SequenceHost).Namespace + ".Images.";
                kind = new SequenceContentKind();
                kind.DefinitionTypeId = typeof(PropertyDefinition).FullName;
                kind.EditorTypeId     = typeof(PropertyEditor).FullName;
                kind.RuntimeTypeId    = string.Empty;
                kind.HostObjectTypeId = string.Empty;
                // The built-in Variable kind is always first. The configured kinds follow in the
                // order of their menu position.
                kind.Label            = "&Variable...";
                kind.Name             = "Variable";
                kind.XmlTypeId        = string.Empty;
                kind.ImageResourceName = imagePathRoot + "Variable.bmp";
                newKinds.Add(kind);


                // The SortedList enumerates in key order, which is the padded position or the
                // entry name.
                SortedList configKinds = GetConfigContentKinds();
                foreach(DictionaryEntry entry in configKinds)
                {
                    kind = entry.Value as SequenceContentKind;
                    if (kind != null)
                        newKinds.Add(kind);
                }

                // convert newKinds to available types and return it.
                m_sequenceContentKinds = new SequenceContentKind[newKinds.Count];
                for (int index = 0; index < newKinds.Count; index++)
                {
                    m_sequenceContentKinds[index] = newKinds[index] as SequenceContentKind;
                }
                return m_sequenceContentKinds;
            }
        }

        public static SequenceContentKind FindSequenceContentKindByLabel(string label)
        {
            // The first kind whose label matches exactly is returned. Separator kinds all share
            // the "-" label.
            for (int index = 0; index < SequenceContentKinds.Length; index++)
            {
                SequenceContentKind info = SequenceContentKinds[index];
                if (info.Label == label)
                    return info;
            }
            return null;
        }

        /// <summary>
        /// The definition type must match. The runtime and host ids only filter when both sides are
        /// non-empty. A second match makes the result null.
        /// </summary>
        public static SequenceContentKind FindSequenceContentKind(string definitionTypeId, string runtimeTypeId, string hostObjectTypeId)
        {
            if (runtimeTypeId == null) runtimeTypeId = string.Empty;
            if (hostObjectTypeId == null) hostObjectTypeId = string.Empty;
            
            SequenceContentKind found = null;
            for (int index = 0; index < SequenceContentKinds.Length; index++)
            {
                SequenceContentKind info = SequenceContentKinds[index];
                bool match = false;
                // For example, FlowControlItemDefinition with FlowControlItemRuntime and
                // SerialFlowControl matches only Group. IfThen differs in host, and RoutineCall
                // and TryCatch differ in runtime.
                if (definitionTypeId != null && definitionTypeId == info.DefinitionTypeId)
                {
                    match = true;
                    if ((runtimeTypeId.Length > 0) && (info.RuntimeTypeId.Length > 0) && (runtimeTypeId != info.RuntimeTypeId)) match = false;
                    if ((hostObjectTypeId.Length > 0) && (info.HostObjectTypeId.Length > 0) && (hostObjectTypeId != info.HostObjectTypeId)) match = false;
                }
                if (match)
                {
                    if (found == null) found = info;
                    else
                        //if we've already found it and found it again something is wrong
                    {
                        // The lookup is ambiguous: two kinds fit the same ids, so no kind is
                        // returned.
                        return null;
                    }
                }
            }
            return found;
        }

        public static SequenceContentKind FindSequenceContentKindByRuntimeId(string runtimeTypeId)
        {
            for (int index = 0; index < SequenceContentKinds.Length; index++)
            {
                SequenceContentKind info = SequenceContentKinds[index];
                // The first kind with that exact runtime id wins. Kinds that share a runtime type
                // are not told apart here.
                if (info.RuntimeTypeId == runtimeTypeId)
                    return info;
            }
            return null;
        }

        private static SortedList GetConfigContentKinds()
        {
            const string concreteSectionPrefix = "agilent.tmFramework.sequencing/contentKinds";

            // When the section is missing, the built-in kinds are used, so the menu is never left
            // with only the Variable entry.
            IDictionary contentKinds = (IDictionary)ConfigurationData.GetData(null, concreteSectionPrefix, typeof(IDictionary));
            if (contentKinds == null)
                contentKinds = InitialSequenceKindsConfigurationSettings();

            SortedList newKinds = new SortedList();

            foreach (DictionaryEntry entry in contentKinds)
            {
                // Each entry must be a dictionary. Any other value makes the cast throw.
                IDictionary values = (IDictionary)entry.Value;
                SequenceContentKind info = new SequenceContentKind();
                // The section name records which configuration entry the kind came from.
                string sectionName = concreteSectionPrefix + "/" + (string)entry.Key;
                info.SectionName        = sectionName;
                // Each field keeps the default of a new SequenceContentKind when its key is
                // missing.
                info.Name               = (string)GetEntryValue(values, s_kindName,               info.Name);
                info.Label              = (string)GetEntryValue(values, s_kindCaption,            info.Label);
                info.Category           = (string)GetEntryValue(values, s_kindCategory,           info.Category);
                info.DefinitionTypeId   = (string)GetEntryValue(values, s_kindDefinitionType,     info.Label);
                info.EditorTypeId       = (string)GetEntryValue(values, s_kindEditorType,         info.EditorTypeId);
                info.RuntimeTypeId      = (string)GetEntryValue(values, s_kindRuntimeType,        info.RuntimeTypeId);
                info.HostObjectTypeId   = (string)GetEntryValue(values, s_kindHostObjectType,     info.HostObjectTypeId);
                info.XmlTypeId          = (string)GetEntryValue(values, s_kindXmlType,            info.XmlTypeId);
                info.ImageResourceName  = (string)GetEntryValue(values, s_kindImageResourceName,  info.ImageResourceName);

                // calculate the menu position: without a configured position, just use the entry name.
                // Pad a configured position with zeroes to keep it ordered within the menu.
                string position = (string)GetEntryValue(values, s_kindMenuPosition, string.Empty);
                // Without a position, the entry name is used as the sort key.
                if (position == string.Empty)
                {
                    position = (string)entry.Key;
                }
                else
                {
                    while (position.Length < 5) position = "0" + position;
                }
                // Two entries with the same sort key overwrite each other. Which one survives
                // depends on Hashtable enumeration order.
                newKinds[position] = info;
            }
            return newKinds;
        }

        static object GetEntryValue(IDictionary dictionary, string key, object defaultValue)
        {
            try
            {
                // A missing key gives the default. A string value is converted when the default is
                // a non-null value of another type.
                object value = dictionary[key];
                if (value == null) value = defaultValue;
                else if (value is string && !(defaultValue is string) && defaultValue != null)
                {
                    try 
                    {
                        TypeConverter converter = TypeDescriptor.GetConverter(defaultValue.GetType());
                        value = converter.ConvertTo(value, defaultValue.GetType());
                    }
                    catch
                    {
                        // A failed conversion falls back to the default instead of propagating.
                        value = defaultValue;
                    }
                }
                return value;
            }
            catch
            {
                // Any failure of the lookup itself, for example a null dictionary, also gives the
                // default.
                return defaultValue;
            }
        }

        internal static Hashtable InitialConfigurationSettings 
        {
            get 
            {
                // The keys match the last parts of the section names, so this table has the shape
                // of the whole sequencing configuration.
                Hashtable overallSequenceHostConfig = new Hashtable();
                overallSequenceHostConfig["contentKinds"]  = InitialSequenceKindsConfigurationSettings();
                overallSequenceHostConfig["variableTypes"] = InitialVariableTypesConfigurationSettings();
                overallSequenceHostConfig["references"]    = InitialReferencesConfigurationSettings();
                return overallSequenceHostConfig;
            }
        }

        private static Hashtable InitialReferencesConfigurationSettings()
        {
            // Defaults to the core library and the assemblies defining Timing and DirectIO, in the
            // same dictionary shape that LoadReferenceAssemblies reads.
            Hashtable references = new Hashtable();
            AddReferenceEntry(references, typeof(int).Assembly);
            AddReferenceEntry(references, typeof(Timing).Assembly);
            AddReferenceEntry(references, typeof(DirectIO).Assembly);
            return references;
        }
        private static void AddReferenceEntry(Hashtable references, Assembly assembly)
        {
            Hashtable info = new Hashtable();
            // Keyed by full name, so adding the same assembly twice keeps a single entry.
            info[s_referenceAssemblyName] = assembly.FullName;
            references[assembly.FullName] = info;
        }
        private static Hashtable InitialVariableTypesConfigurationSettings()
        {
            // The default variable types. None of them sets "asType", so each is offered with an
            // empty interface.
            Hashtable config = new Hashtable();

            AddVariableTypeEntry(config, typeof(byte),               string.Empty);
            AddVariableTypeEntry(config, typeof(short),              string.Empty);
            AddVariableTypeEntry(config, typeof(int),                string.Empty);
            AddVariableTypeEntry(config, typeof(long),               string.Empty);
            AddVariableTypeEntry(config, typeof(long[]),             string.Empty);
            AddVariableTypeEntry(config, typeof(long[,]),            string.Empty);
            AddVariableTypeEntry(config, typeof(string),             string.Empty);
            AddVariableTypeEntry(config, typeof(string[]),           string.Empty);
            AddVariableTypeEntry(config, typeof(double),             string.Empty);
            AddVariableTypeEntry(config, typeof(double[]),           string.Empty);
            AddVariableTypeEntry(config, typeof(double[,]),          string.Empty);
            AddVariableTypeEntry(config, typeof(bool),               string.Empty);
            AddVariableTypeEntry(config, typeof(bool[]),             string.Empty);
            AddVariableTypeEntry(config, typeof(byte[]),             string.Empty);
            AddVariableTypeEntry(config, typeof(SequenceApplication), string.Empty);
            AddVariableTypeEntry(config, typeof(DirectIO),           string.Empty);
            AddVariableTypeEntry(config, typeof(Timing),             string.Empty);

            return config;
        }
        private static void AddVariableTypeEntry(IDictionary types, Type type, string asTypeId)
        {
            // A null type is skipped. An empty or null interface leaves out the "asType" key
            // altogether.
            if (type == null)  return;
            Hashtable conen = new Hashtable();
            conen[s_usableTypeTypeName] = type.FullName;
            if (asTypeId != null && asTypeId.Length > 0)
                conen[s_usableTypeAsTypeName] = asTypeId;
            // Keyed by full name, the same shape AddConfigurationUsableTypes reads.
            types[type.FullName] = conen;
        }

        private static Hashtable InitialSequenceKindsConfigurationSettings()
        {
            Hashtable context = new Hashtable();

            // Sequencing Items
            string imagePathRoot = typeof(SequenceHost).Namespace + ".Images.";
            // Positions go up by 10 for each entry, from 10 to 160 over 16 entries. They are
            // stored as text and padded later, so ExternalRoutine's 160 becomes "00160".
            int position = 0;
            Hashtable info = new Hashtable();

            //////////////////////////////
            // Instrument
            position += 10;
            info[s_kindMenuPosition]  = position.ToString();
            info[s_kindDefinitionType]  = typeof(SequenceItemDefinition).FullName;
            // Given by name rather than by type reference, so this editor's type is resolved by
            // name when needed.
            info[s_kindEditorType]      = "Agilent.TMToolkit.TestAutomatorControls.InstrumentEditor";
            info[s_kindRuntimeType]     = typeof(SequenceItemRuntime).FullName;
            info[s_kindHostObjectType]  = string.Empty;
            info[s_kindCaption]         = "&Instrument";
            info[s_kindCategory]        = "";
            info[s_kindXmlType]         = "tm:SequenceItem";
            info[s_kindImageResourceName] = imagePathRoot + "Instrument.bmp";
            context["Instrument"] = info;

            info = new Hashtable();
            position += 10;
            info[s_kindMenuPosition]  = position.ToString();
            // A separator kind: caption "-" and an empty definition type.
            info[s_kindDefinitionType]  = string.Empty;
            info[s_kindCaption]         = "-";
            info[s_kindCategory]        = "";
            context["SequenceItemBar"] = info;

            info = new Hashtable();
            //////////////////////////////
            // Call
            position += 10;
            info[s_kindMenuPosition]  = position.ToString();
            info[s_kindDefinitionType]  = typeof(SequenceItemDefinition).FullName;
            info[s_kindEditorType]      = typeof(SequenceItemEditor).FullName;
            info[s_kindRuntimeType]     = typeof(SequenceItemRuntime).FullName;
            info[s_kindHostObjectType]  = string.Empty;
            info[s_kindCaption]         = "&Method Call";
            info[s_kindCategory]        = "";
            info[s_kindXmlType]         = "tm:SequenceItem";
            info[s_kindImageResourceName] = imagePathRoot + "Call.bmp";
            info[s_disabledImageResourceName] = imagePathRoot + "CallDisabled.bmp";
            context["Call"] = info;

            info = new Hashtable();
            //////////////////////////////
            // DirectIO
            position += 10;
            info[s_kindMenuPosition]  = position.ToString();
            info[s_kindDefinitionType]  = typeof(DirectIOItemDefinition).FullName;
            info[s_kindEditorType]      = typeof(DirectIOItemEditor).FullName;
            info[s_kindRuntimeType]     = typeof(DirectIORuntime).FullName;
            info[s_kindHostObjectType]  = string.Empty;
            info[s_kindCaption]         = "&DirectIO Call...";
            info[s_kindCategory]        = "";
            info[s_kindXmlType]         = "tm:SequenceItem";
            info[s_kindImageResourceName] = imagePathRoot + "DirectIO.bmp";
            info[s_disabledImageResourceName] = imagePathRoot + "DirectIODisabled.bmp";
            context["DirectIO"] = info;

            info = new Hashtable();
            //////////////////////////////
            // Assignment
            position += 10;
            info[s_kindMenuPosition]  = position.ToString();
            info[s_kindDefinitionType]  = typeof(AssignExpressionItemDefinition).FullName;
            info[s_kindEditorType]      = typeof(AssignExpressionItemEditor).FullName;
            info[s_kindRuntimeType]     = typeof(AssignExpressionItemRuntime).FullName;
            info[s_kindHostObjectType]  = string.Empty;
            info[s_kindCaption]         = "&Assignment...";
            info[s_kindCategory]        = "";
            info[s_kindXmlType]         = "tm:SequenceItem";
            info[s_kindImageResourceName] = imagePathRoot + "Assign.bmp";
            info[s_disabledImageResourceName] = imagePathRoot + "AssignDisabled.bmp";
            context["Assignment"] = info;

            info = new Hashtable();
            //////////////////////////////
            // PostValue
            position += 10;
            info[s_kindMenuPosition]  = position.ToString();
            // The definition type, runtime type and host type are left empty here and supplied
            // later by the editor dialog and the definition.
            info[s_kindDefinitionType]  = string.Empty;   // defined by the dialog
            info[s_kindEditorType]      = typeof(PostValueItemEditor).FullName;
            info[s_kindRuntimeType]     = string.Empty;   // defined by the definition
            info[s_kindHostObjectType]  = string.Empty;   // defined by the dialog
            info[s_kindCaption]         = "Result &Publish...";
            info[s_kindCategory]        = "";
            info[s_kindXmlType]         = "tm:SequenceItem";
            info[s_kindImageResourceName] = imagePathRoot + "LimitCheck.bmp";
            info[s_disabledImageResourceName] = imagePathRoot + "LimitCheckDisabled.bmp";
            context["PublishResult"] = info;

            info = new Hashtable();
            //////////////////////////////
            // LimitCheck
            position += 10;
            info[s_kindMenuPosition]  = position.ToString();
            info[s_kindDefinitionType]  = typeof(LimitCheckItemDefinition).FullName;
            info[s_kindEditorType]      = typeof(LimitCheckItemEditor).FullName;
            info[s_kindRuntimeType]     = typeof(LimitCheckItemRuntime).FullName;
            info[s_kindHostObjectType]  = string.Empty;
            info[s_kindCaption]         = "Result &Check...";
            info[s_kindCategory]        = "";
            info[s_kindXmlType]         = "tm:SequenceItem";
            info[s_kindImageResourceName] = imagePathRoot + "LimitCheck.bmp";
            info[s_disabledImageResourceName] = imagePathRoot + "LimitCheckDisabled.bmp";
            context["LimitCheck"] = info;


            info = new Hashtable();
            ////////////////////////////////
            // SequenceItems
            position += 10;
            info[s_kindMenuPosition]  = position.ToString();
            info[s_kindDefinitionType]  = string.Empty;
            info[s_kindCaption]         = "-";
            info[s_kindCategory]        = "";
            context["FlowBar"] = info;


            info = new Hashtable();
            ////////////////////////////////
            // Group
            position += 10;
            info[s_kindMenuPosition]  = position.ToString();
            info[s_kindDefinitionType]  = typeof(FlowControlItemDefinition).FullName;
            info[s_kindEditorType]      = typeof(FlowControlItemEditor).FullName;
            info[s_kindRuntimeType]     = typeof(FlowControlItemRuntime).FullName;
            info[s_kindHostObjectType]  = typeof(SerialFlowControl).FullName;
            info[s_kindCaption]         = "&Group";
            info[s_kindCategory]        = "";
            info[s_kindXmlType]         = "tm:FlowControlItem";
            info[s_kindImageResourceName] = imagePathRoot + "Group.bmp";
            info[s_disabledImageResourceName] = imagePathRoot + "GroupDisabled.bmp";
            context["Group"] = info;

            info = new Hashtable();
            ////////////////////////////////
            // If..Then
            position += 10;
            info[s_kindMenuPosition]  = position.ToString();
            info[s_kindDefinitionType]  = typeof(FlowControlItemDefinition).FullName;
            info[s_kindEditorType]      = typeof(FlowControlItemEditor).FullName;
            info[s_kindRuntimeType]     = typeof(FlowControlItemRuntime).FullName;
            info[s_kindHostObjectType]  = typeof(IfThenFlowControl).FullName;
            info[s_kindCaption]         = "&If..Then...";
            info[s_kindCategory]        = "&Flow Control";
            info[s_kindXmlType]         = "tm:FlowControlItem";
            info[s_kindImageResourceName] = imagePathRoot + "IfThen.bmp";
            info[s_disabledImageResourceName] = imagePathRoot + "IfThenDisabled.bmp";
            context["IfThen"] = info;

            info = new Hashtable();
            ////////////////////////////////
            // For..Loop
            position += 10;
            info[s_kindMenuPosition]  = position.ToString();
            info[s_kindDefinitionType]  = typeof(FlowControlItemDefinition).FullName;
            info[s_kindEditorType]      = typeof(FlowControlItemEditor).FullName;
            info[s_kindRuntimeType]     = typeof(FlowControlItemRuntime).FullName;
            info[s_kindHostObjectType]  = typeof(ForLoopFlowControl).FullName;
            info[s_kindCaption]         = "&For..Loop...";
            info[s_kindCategory]        = "&Flow Control";
            info[s_kindXmlType]         = "tm:FlowControlItem";
            info[s_kindImageResourceName] = imagePathRoot + "ForLoop.bmp";
            info[s_disabledImageResourceName] = imagePathRoot + "ForLoopDisabled.bmp";
            context["ForLoop"] = info;

            info = new Hashtable();
            ////////////////////////////////
            // Try..Catch
            position += 10;
            info[s_kindMenuPosition]  = position.ToString();
            info[s_kindDefinitionType]  = typeof(FlowControlItemDefinition).FullName;
            info[s_kindEditorType]      = typeof(DetailsDisplayEditor).FullName;
            info[s_kindRuntimeType]     = typeof(TryCatchItemRuntime).FullName;
            info[s_kindHostObjectType]  = typeof(TryCatchFlowControl).FullName;
            info[s_kindCaption]         = "&Try..Catch...";
            info[s_kindCategory]        = "&Flow Control";
            info[s_kindXmlType]         = "tm:FlowControlItem";
            info[s_kindImageResourceName] = imagePathRoot + "TryCatch.bmp";
            info[s_disabledImageResourceName] = imagePathRoot + "TryCatchDisabled.bmp";
            context["TryCatch"] = info;

            info = new Hashtable();
            ////////////////////////////////
            // Routine Separator
            position += 10;
            info[s_kindMenuPosition]  = position.ToString();
            info[s_kindDefinitionType]  = string.Empty;
            info[s_kindCaption]         = "-";
            info[s_kindCategory]        = "";
            context["RoutineBar"] = info;
            
            info = new Hashtable();
            ////////////////////////////////
            // RoutineCall
            position += 10;
            info[s_kindMenuPosition]  = position.ToString();
            info[s_kindDefinitionType]  = typeof(FlowControlItemDefinition).FullName;
            info[s_kindEditorType]      = typeof(FlowControlCallEditor).FullName;
            info[s_kindRuntimeType]     = typeof(FlowControlCallRuntime).FullName;
            info[s_kindHostObjectType]  = string.Empty;
            info[s_kindCaption]         = "&Routine Call...";
            info[s_kindCategory]        = "";
            info[s_kindXmlType]         = "tm:FlowControlItem";
            info[s_kindImageResourceName] = imagePathRoot + "FlowControlCall.bmp";
            info[s_disabledImageResourceName] = imagePathRoot + "FlowControlCallDisabled.bmp";
            context["RoutineCall"] = info;

            info = new Hashtable();
            ////////////////////////////////
            // LocalRoutine
            position += 10;
            info[s_kindMenuPosition]  = position.ToString();
            info[s_kindDefinitionType]  = typeof(FlowControlDefinition).FullName;
            info[s_kindEditorType]      = typeof(FlowControlEditor).FullName;
            // The runtime type here is a flow control, not an item runtime, and the XML type is
            // empty.
            info[s_kindRuntimeType]     = typeof(SerialFlowControl).FullName;
            info[s_kindHostObjectType]  = string.Empty;
            info[s_kindCaption]         = "&Local Routine";
            info[s_kindCategory]        = "Rou&tine";
            info[s_kindXmlType]         = string.Empty;    // FlowControl definition is note stored external to Sequence
            info[s_kindImageResourceName] = imagePathRoot + "Shared.bmp";
            info[s_disabledImageResourceName] = imagePathRoot + "SharedDisabled.bmp";
            context["LocalRoutine"] = info;

            info = new Hashtable();
            ////////////////////////////////
            // ExternalRoutine
            position += 10;
            info[s_kindMenuPosition]  = position.ToString();
            info[s_kindDefinitionType]  = typeof(ExternalSequenceDefinition).FullName;
            info[s_kindEditorType]      = typeof(ExternalSequenceEditor).FullName;
            info[s_kindRuntimeType]     = typeof(ExternalSequenceFlowControl).FullName;
            info[s_kindHostObjectType]  = string.Empty;
            info[s_kindCaption]         = "E&xternal Routine...";
            info[s_kindCategory]        = "Rou&tine";
            info[s_kindXmlType]         = "tm:FlowControlItem";
            info[s_kindImageResourceName] = imagePathRoot + "External.bmp";
            info[s_disabledImageResourceName] = imagePathRoot + "ExternalDisabled.bmp";
            context["ExternalRoutine"] = info;

            return context;
        }
        #endregion
        #region ISite Members

        IComponent ISite.Component
        {
            // The host serves as its own site for the components that CreateInstance sites
            // directly. Through that site, the components reach the host's services.
            get { return this; }
        }

        IContainer ISite.Container
        {
            // Returns the container the host itself was added to, which is null when the host was
            // built without one.
            get { return this.Container; }
        }

        bool ISite.DesignMode
        {
            get 
            { 
                // Reports design mode only when the host itself is sited by a designer.
                return Site != null && Site.DesignMode; 
            }
        }

        /// <summary>
        /// The site name defaults to "SequenceHost" and can be changed through ISite.Name.
        /// </summary>
        string m_name = "SequenceHost";
        string ISite.Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
            }
        }

        #endregion
   }
}
