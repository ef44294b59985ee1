#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Bluetooth;
using Android.Widget;
using Android.Views;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Content.PM;

using Android.Views.Animations;
using SharpAndroidLogic;
#endregion

namespace RalnoNex
{
    [Activity(Label = "SetupBluetoothConnection", 
        Theme = "@style/GeneralActionBar",
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.Locale)]

    public class SetupBluetoothConnection : LocaleAdaptativeActivity
    {
        #region Variables/Constants
        private const string TAG = "--- SETUP BLUETOOTH CONNECTION ---";
        private const bool Debug = true;

        public CommunicationManager? mCommManager;
        BluetoothAdapter? _bluetoothAdapter;
        BluetoothManager? _bluetoothManager;

        /// <summary>
        /// These are static so the nested Receiver can reach them without holding the activity's
        /// fields.
        /// </summary>
        static BluetoothDeviceAdapter? _pairedDevicesArrayAdapter;
        static BluetoothDeviceAdapter? _newDevicesArrayAdapter;

        // The BroadcastReceiver that listens for discovered devices 
        //and updates the lists when discovery is finished
        private Receiver? _receiver;

        #region Views
        public ListView? mLsvPairedBTDevices, mLsvOtherBTDevices;
        public TextView? mTxtNoPairedDevices, mTxtNoDeviceFound, mTxtDiscoverBT;
        public ProgressBar? mPrbOnDiscovery;
        public ImageButton? mBtnDiscoverBT;
        public Animation? mAnimateRefresh;
        #endregion //Views

        #region Events
        /// <summary>
        /// Static event: each OnCreate adds a handler and OnDestroy removes it.
        /// </summary>
        static event Action? DiscoveryFinished;
        #endregion //Events
        #endregion //Variables/Constants

        #region State Methods
        protected override void OnCreate(Bundle? bundle)
        {
            base.OnCreate(bundle);

            Log.Debug(TAG, "SetupBluetoothConnection.OnCreate");

            // The adapter has to exist before the check, which closes the activity when there is
            // no Bluetooth.
            SetupBluetoothAdapter();
            CheckBluetoothEnabled();

            mCommManager = ((RalnoNex.SharpApplication)Application!).mCommunicationManager;
            // The adapter is forced non-null here, but CheckBluetoothEnabled calls Finish and that
            // does not stop OnCreate from continuing.
            mCommManager!.SetCommunicationService(new BluetoothCommunicationService(_bluetoothAdapter!));

            ActionBar!.SetCustomView(Resource.Layout.actionbar_setuprp);
            ActionBar.SetDisplayShowCustomEnabled(true);

            SetContentView(Resource.Layout.layout_setup_bluetooth_connection);

            CommonTables.SetContext(this);

            // The views have to be found before the handlers and visibility calls below use them.
            RegisterViews();

            // Evento de clique do botão de procura
            mBtnDiscoverBT!.Click += DoDiscovery;

            //Evento disparado quando a procura por dispositivos terminar
            DiscoveryFinished += OnDiscoveryFinished;

            // Ajusta os elementos na tela para a primeira visualização
            AdjustControlsVisibility();

            SetupListViews();

            // Registra os eventos de pareamento e procura
            RegisterBroadcastReceivers();
        }

        private void SetupBluetoothAdapter()
        {
            // Before Android 12 the static default adapter is used; from then on it comes from the
            // BluetoothManager service.
            if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.S)
            {
                _bluetoothAdapter = BluetoothAdapter.DefaultAdapter;
            }
            else
            {
                _bluetoothManager = GetSystemService(BluetoothService) as BluetoothManager;
                _bluetoothAdapter = _bluetoothManager?.Adapter;
            }
        }

        private void CheckBluetoothEnabled()
        {
            if (_bluetoothAdapter == null)
            {
                Toast.MakeText(this, Resource.String.bt_not_available, ToastLength.Long)!.Show();
                Finish();
                return;
            }
        }

        private void SetupListViews()
        {
            // The list of found devices starts empty; the Receiver fills it during discovery.
            _newDevicesArrayAdapter = new BluetoothDeviceAdapter(this, new List<BluetoothDevice>());

            mLsvOtherBTDevices!.Adapter = _newDevicesArrayAdapter;

            // Adiciona o evento de click aos cards de dispositivos na lista
            mLsvPairedBTDevices!.ItemClick += DeviceListClick;
            mLsvOtherBTDevices.ItemClick += DeviceListClick;
        }

        private void AdjustControlsVisibility()
        {
            mTxtNoDeviceFound!.Visibility = ViewStates.Visible;
            mTxtNoPairedDevices!.Visibility = ViewStates.Visible;
            mLsvPairedBTDevices!.Visibility = ViewStates.Gone;
            mLsvOtherBTDevices!.Visibility = ViewStates.Gone;
        }

        private void RegisterViews()
        {
            // Inicializa todas as Views usadas na atividade
            mLsvPairedBTDevices = FindViewById<ListView>(Resource.Id.lsvPairedDevices);
            mLsvOtherBTDevices = FindViewById<ListView>(Resource.Id.lsvOtherDevices);
            mTxtNoPairedDevices = FindViewById<TextView>(Resource.Id.txtNoPairedDevices);
            mTxtNoDeviceFound = FindViewById<TextView>(Resource.Id.txtNoDeviceFound);
            mTxtDiscoverBT = FindViewById<TextView>(Resource.Id.txtDiscoverBT);
            mPrbOnDiscovery = FindViewById<ProgressBar>(Resource.Id.prbOnDiscovery);
            mBtnDiscoverBT = FindViewById<ImageButton>(Resource.Id.btnDiscoverBT);

            mAnimateRefresh = AnimationUtils.LoadAnimation(this, Resource.Animation.rotate_once);
        }

        //Registra os Broadcast Receiver e dispara os eventos quando recebe a mensagem, 
        //o primeiro ação encontra um dispositivo e o segundo termina a procura.
        private void RegisterBroadcastReceivers()
        {
            // BroadcastReceiver que ouve por dispositivos encontrados e atualiza as listas 
            // quando a detecção fica pronta
            _receiver = new Receiver(this);

            // One receiver serves both broadcasts; OnReceive tells them apart by their action.
            var filter = new IntentFilter(BluetoothDevice.ActionFound);
            RegisterReceiver(_receiver, filter);

            filter = new IntentFilter(BluetoothAdapter.ActionDiscoveryFinished);
            RegisterReceiver(_receiver, filter);
        }

        //Ações que devem ser realizadas quando a atividade estiver totalmente ativa
        protected override void OnStart()
        {
            base.OnStart();

            // Específicas para Android 6.0 e superiores, onde é necessário solicitar
            // as permissões em tempo de execução
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.M) 
            {
                RequestPermissions();
            }

            // From Android 12 on, the enable request and the paired list need the connect
            // permission; while it is being asked for, OnRequestPermissionsResult does both.
            if (!HasConnectPermission())
            {
                return;
            }

            // Requisita que o BT seja habilitado
            RequestBluetoothEnable();

            // The paired list is loaded even while the enable request is still open; after a
            // successful enable it is loaded again.
            StartSetup();
        }

        private void RequestBluetoothEnable()
        {
            if (!_bluetoothAdapter!.IsEnabled)
            {
                // Se o BT não estiver habilitado, abre uma janelinha 
                //para quem estiver usando o aplicativo habilitar
                var enableBtIntent = new Intent(BluetoothAdapter.ActionRequestEnable);
                // This request code is the one OnActivityResult checks for.
                StartActivityForResult(enableBtIntent, (int)RequestCodes.REQUEST_ENABLE_BT);
            }
        }

        private void RequestPermissions()
        {
            var missingPermissions = new List<string>();

            // Android 12 and later need the scan and connect permissions; earlier versions need
            // location permission to discover devices.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.S) // API 31+
            {
                if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.BluetoothScan) != Permission.Granted)
                    missingPermissions.Add(Android.Manifest.Permission.BluetoothScan);

                if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.BluetoothConnect) != Permission.Granted)
                    missingPermissions.Add(Android.Manifest.Permission.BluetoothConnect);
            }
            else if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Q) // API 29-30
            {
                if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessFineLocation) != Permission.Granted)
                    missingPermissions.Add(Android.Manifest.Permission.AccessFineLocation);
            }
            else // API < 29
            {
                if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessCoarseLocation) != Permission.Granted)
                    missingPermissions.Add(Android.Manifest.Permission.AccessCoarseLocation);
            }

            if (missingPermissions.Count > 0)
            {
                // OnRequestPermissionsResult takes request code 3; DoDiscovery checks the
                // permissions again before each scan.
                ActivityCompat.RequestPermissions(this, missingPermissions.ToArray(), 3); 
            }
        }

        private bool HasConnectPermission()
        {
            return Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.S
                || ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.BluetoothConnect) == Permission.Granted;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            // The steps OnStart left for the connect permission run once it is granted.
            if (requestCode == 3 && HasConnectPermission())
            {
                RequestBluetoothEnable();
                StartSetup();
            }
        }

        private void StartSetup()
        {
            Log.Debug(TAG, "SetupBluetoothConnection.StartSetup");

            // Pega todos os dispositivos emparelhados 
            ICollection<BluetoothDevice>? pairedDevices = _bluetoothAdapter!.BondedDevices;

            var listOfDevices = new List<BluetoothDevice>();

            if (pairedDevices!.Count > 0) // Se tem dispositivos emparelhados
            {
                mTxtNoPairedDevices!.Visibility = ViewStates.Gone;
                mLsvPairedBTDevices!.Visibility = ViewStates.Visible;

                // Passa cada um deles para o adaptador da lista de emparelhados
                foreach (BluetoothDevice device in pairedDevices)
                    listOfDevices.Add(device);
            }
            else  // Se não tem dispositivos emparelhados
            {
                mTxtNoPairedDevices!.Visibility = ViewStates.Visible;
                mLsvPairedBTDevices!.Visibility = ViewStates.Gone;
            }

            // A new adapter is built on every call, so the paired list reflects the bonded devices
            // at that moment.
            _pairedDevicesArrayAdapter = new BluetoothDeviceAdapter(this, listOfDevices);
            mLsvPairedBTDevices!.Adapter = _pairedDevicesArrayAdapter;
        }

        //Ao pressionar o botão voltar da barra de navegação inferior
        //retorna o resultado para a central, abortando a conexão
        public override void OnBackPressed()
        {
            base.OnBackPressed();
            Finish();
            OverridePendingTransition(Resource.Animation.anim_slidetoright_enter, Resource.Animation.anim_slidetoright_exit);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Tira a a central do modo de procura
            _bluetoothAdapter?.CancelDiscovery();

            // Finaliza os observadores
            UnregisterReceiver(_receiver);
            DiscoveryFinished -= OnDiscoveryFinished;
        }

        //Retorno da janelinha de solicitar habilitação do BT
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent? data)
        {
            // Only the enable-Bluetooth result is handled; any other request code is ignored.
            if (requestCode == (int)RequestCodes.REQUEST_ENABLE_BT)
            {
                if (resultCode == Result.Ok)
                {
                    // Se o BT foi habilitado, continua a configuração
                    StartSetup();
                    return;
                }

                // Se o BT não foi habilitado, volta para a central
                // (fecha a atividade atual)
                Log.Debug(TAG, "BT not enabled");
                Toast.MakeText(this, Resource.String.bt_not_enabled_leaving, ToastLength.Long)!.Show();
                Finish();
            }
        }
        #endregion //State Methods
        #region Interface Action
        //ação de procura. 
        private void DoDiscovery(object? sender, EventArgs e)
        {
            Log.Debug(TAG, "SetupBluetoothConnection.DoDiscovery");
            
            // Verifica se a permissão de procura por dispositivos está habilitada
            if (!CheckDiscoveryPermissions())
            {
                Toast.MakeText(this, Resource.String.devlist_scan_no_permission, ToastLength.Long)!.Show();
                return; 
            }

            //remove o evento do botao de procura
            mBtnDiscoverBT!.Click -= DoDiscovery;

            //inicia a animação do botão de procura
            mBtnDiscoverBT.StartAnimation(mAnimateRefresh);

            //garante que o botão pare a busca apenas uma vez
            mBtnDiscoverBT.Click -= CancelDiscovery;
            mBtnDiscoverBT.Click += CancelDiscovery;

            // Limpa o adaptador com os dispositivos encontrados anteriormente
            _newDevicesArrayAdapter!.Clear();

            //mostra a lista de dispositivos encontrados
            mLsvOtherBTDevices!.Visibility= ViewStates.Visible;
            //esconde a mensagem de nenhum dispositivo encontrado
            mTxtNoDeviceFound!.Visibility = ViewStates.Gone;
            //mostra a barrinha de progresso
            mPrbOnDiscovery!.Visibility = ViewStates.Visible;

            //texto do botao de procura recebe o texto de procurando
            mTxtDiscoverBT!.SetText(Resource.String.devlist_procurando);

            // Cancela a procura se ela já estiver em curso
            if (_bluetoothAdapter!.IsDiscovering)
            {
                _bluetoothAdapter.CancelDiscovery();
            }

            // Pede que a central inicie uma procura de 12 segundos
            if (!_bluetoothAdapter.StartDiscovery())
            {
                // Se retornar que a procura não foi iniciada, cancela
                // e volta o botão de procura para o estado inicial
                _bluetoothAdapter.CancelDiscovery();
                // When the scan fails to start no finished broadcast comes, so the interface is
                // reset here directly.
                UiUpdateDiscoveryEnd();
                
                // Exibe uma mensagem dizendo que ocorreu um erro
                Toast.MakeText(this, Resource.String.devlist_scan_fail, ToastLength.Long)!.Show();
            }
        }

        private bool CheckDiscoveryPermissions()
        {
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.S) // API 31+
            {
                if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.BluetoothScan) != Permission.Granted)
                    return false;

                if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.BluetoothConnect) != Permission.Granted)
                    return false;
            }
            else if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Q) // API 29-30
            {
                if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessFineLocation) != Permission.Granted)
                    return false; 
            }
            else // API < 29
            {
                // Below Android 6 permissions are granted at install time, so no check is made at
                // runtime.
                if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.M) // 23+ 
                {
                    if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessCoarseLocation) != Permission.Granted)
                        return false;
                }
            }

            return true; 
        }

        //evento do click, encerra a procura de outros dispostivos
        private void CancelDiscovery(object? sender, EventArgs e)
        {
            _bluetoothAdapter?.CancelDiscovery();
        }
        #endregion //Interface Action

        #region Procedures
        private void OnDiscoveryFinished() //ouvindo o evento de fim da procura
        {
            Log.Debug(TAG, " SetupBluetoothConnection.OnDiscoveryFinished");
            // Atualiza a interface ao final da detecção
            UiUpdateDiscoveryEnd();
        }

        private void UiUpdateDiscoveryEnd()
        {
            // Esconde a barrinha de progresso
            mPrbOnDiscovery!.Visibility = ViewStates.Gone;
            // Volta o texto do botão de procura para o original
            mTxtDiscoverBT!.SetText(Resource.String.devlist_procurar);

            // Remove o evento que para o botão de procura
            mBtnDiscoverBT!.Click -= CancelDiscovery;
            // Removing before adding guarantees exactly one DoDiscovery handler even after
            // repeated resets.
            mBtnDiscoverBT.Click -= DoDiscovery;
            mBtnDiscoverBT.Click += DoDiscovery;

            // Para a animação do botão de procura
            mBtnDiscoverBT.Animation?.Cancel();
        }
        #endregion Procedures

        //Ação diparada ao clicar em um dispositivo na lista
        private void DeviceListClick(object? sender, AdapterView.ItemClickEventArgs e)
        {
            // Avisa que para de procurar dispositivos
            _bluetoothAdapter!.CancelDiscovery();

            // Obtém o MAC do dispositivo, exibido no segundo campo do card
            string address = (((e.View as LinearLayout)!.GetChildAt(1) as TextView)!.Text);

            Log.Debug(TAG, address);

            // Cria uma intent para ser passada para a próxima atividade
            // Essa intenção tem o MAC do dispositivo
            var intent = new Intent(this, typeof(TestBluetoothConnection));
            // The extra key has to match the one the test activity reads the address from.
            intent.PutExtra("Bluetooth Device Address", address);

            // Avisa que o dispositivo foi escolhido
            // (abre a atividade de teste passando o MAC)
            this.StartActivity(intent);
            OverridePendingTransition(Resource.Animation.anim_slidetoleft_enter, Resource.Animation.anim_slidetoleft_exit);
        }

        #region Broadcast Receiver
        // The BroadcastReceiver that listens for discovered devices and
        // updates the lists when discovery is finished
        public class Receiver : BroadcastReceiver
        {
            readonly Android.App.Activity _main;
            public Receiver(Android.App.Activity main) => _main = main;

            public override void OnReceive(Context? context, Intent? intent)
            {
                var action = intent!.Action;

                if (action == BluetoothDevice.ActionFound)
                {
                    // Recebida notificação de dispositivo encontrado
                    var device = (BluetoothDevice)intent.GetParcelableExtra(BluetoothDevice.ExtraDevice)!;

                    // Bonded devices are already in the paired list, so only unbonded ones are
                    // added to the found list.
                    if (device.BondState != Bond.Bonded) //se o item ainda não está na lista de pareados
                    {
                        // Adiciona o dispositivo na lista visível
                        _newDevicesArrayAdapter!.Add(device);

                        // Atualiza a lista
                        _main.FindViewById<ListView>(Resource.Id.lsvOtherDevices)!.Adapter = _newDevicesArrayAdapter;
                    }
                }
                // When discovery is finished, update the device lists
                else if (action == BluetoothAdapter.ActionDiscoveryFinished)
                {
                    Log.Debug(TAG, "Discovery Finished!");
                    // Handlers reset the button and progress bar before the empty-list checks
                    // below run.
                    DiscoveryFinished?.Invoke();

                    // Esconde a lista de dispositivos emparelhados se não tem nenhum
                    if (_pairedDevicesArrayAdapter!.Count == 0)
                        _main.FindViewById<ListView>(Resource.Id.lsvPairedDevices)!.Visibility = ViewStates.Gone;

                    // Avisa se não tiver nenhum dispositivo encontrado
                    if (_newDevicesArrayAdapter!.Count == 0)
                    {
                        _main.FindViewById<TextView>(Resource.Id.txtNoDeviceFound)!.Visibility = ViewStates.Visible;
                        _main.FindViewById<ListView>(Resource.Id.lsvOtherDevices)!.Visibility = ViewStates.Gone;
                    }
                }
            }
        }
        #endregion //Broadcast Receiver
    }
}
