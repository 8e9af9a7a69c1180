/*
 * Connects to a target board, polls it on a background thread, and reads or writes typed values at
 * board memory addresses. Initialize loads settings and the variable and log definitions from a
 * workspace path. Connect then opens an ICommManager from those settings, picks the protocol from
 * the port and starts the polling thread, which calls ReadValues about every 100 ms. Every typed
 * read and write goes through one protocol instance under _lockObject. Variable access resolves
 * addresses from the memory areas in Settings, and the log methods walk records stored in the
 * LOG_MEMORY area.
 */
namespace Velrazo.Debug
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using Velrazo.Debug.Communication;
    using Velrazo.Debug.Data;
    using Velrazo.Debug.LogData;
    using Velrazo.Debug.Protocols;

    public class PxDebugger
    {
        private const byte NO_PAGE = 2;
        private const byte READ_OK = 1;

        /// <summary>
        /// A non-null value is what IsConnected reports. Connect keeps the manager only when its
        /// link opens, and Disconnect clears it.
        /// </summary>
        private ICommManager _comm;
        /// <summary>
        /// The polling thread: StartRead creates it and StopRead drops it, so it is null while
        /// nothing is polling.
        /// </summary>
        private PxDebugThread _rdThread;
        /// <summary>
        /// Each protocol call is made inside a lock on this object, so a request from the polling
        /// thread and one from a caller cannot interleave their frames and replies. The base
        /// protocol also reuses one send buffer and one receive buffer per instance.
        /// </summary>
        private object _lockObject = new object();

        /// <summary>
        /// startAddr, lenLogInfoAddr and readOffset form the log iterator's state, set by
        /// ResetLogIterator. They hold the log area's first address, the address of the 16-bit fill
        /// size that ReadNextLogInfo compares against, and the number of bytes consumed so far.
        /// </summary>
        protected int startAddr;
        protected int lenLogInfoAddr;
        protected int readOffset;
        /// <summary>
        /// Maps a log item's DataType to its byte size. It stays empty until ResetLogIterator fills
        /// it, and while it is empty every item size is 0.
        /// </summary>
        protected List<int> _logItemDimension = new List<int>();

        //====================================================================
        /// <summary>
        /// Costruttore.
        /// </summary>
        public PxDebugger()
        {
            // Settings di debug.
            this.Settings = new PxDebugSettings();

            // Imposto il provider.
            this.Provider = new PxDebugDefaultProvider();

            // Pulisco il messaggio di errore.
            this.ErrorMessage = "";

            // Creo il contenitore dei log.
            this.LogDatas = new PxDebugLogDatasCollection();

            // Creo il contenitore delle variabili del progetto.
            this.ProjectVariables = new PxDebugVariablesCollection();
        }

        //====================================================================
        /// <summary>
        /// Recupera il messaggio di errore.
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Recupera il provider.
        /// </summary>
        public IPxDebuggerProvider Provider { get; set; }

        /// <summary>
        /// Ottiene il protocollo corrente.
        /// </summary>
        public IPxDebuggerProtocol Protocol { get; private set; }

        /// <summary>
        /// Ottiene le impostazioni di debug.
        /// </summary>
        public PxDebugSettings Settings { get; private set; }

        /// <summary>
        /// Variabili di debug contenute nel progetto.
        /// </summary>
        public PxDebugVariablesCollection ProjectVariables { get; private set; }

        /// <summary>
        /// Log disponibili.
        /// </summary>
        public PxDebugLogDatasCollection LogDatas { get; private set; }


        //====================================================================
        /// <summary>
        /// Inizializza il debug in relazione al percorso del workspace.
        /// </summary>
        /// <param name="pth"></param>
        public void Initialize(string pth)
        {
            // Resetto le impostazioni.
            this.Settings = new PxDebugSettings();
            // Each collection is replaced by a new instance before loading, so references taken to
            // the old Settings, ProjectVariables or LogDatas keep their old contents. The current
            // Provider is handed to each load, so set it before calling this.
            this.Settings.Initialize(pth, this.Provider);

            // Resetto le variabili.
            this.ProjectVariables = new PxDebugVariablesCollection();
            this.ProjectVariables.Load(pth, this.Provider);

            // Resetto i log.
            this.LogDatas = new PxDebugLogDatasCollection();
            this.LogDatas.Load(pth, this.Provider);
        }

        //====================================================================
        #region Funzioni di base

        /// <summary>
        /// Log dell'evento.
        /// </summary>
        /// <param name="state"></param>
        /// <param name="message"></param>
        /// <param name="showMessage"></param>
        public void Log(PxDebugLogState state, string message, bool showMessage)
        {
            // The message is dropped when no Provider or Logger is set.
            if (this.Provider != null && this.Provider.Logger != null)
            {
                this.Provider.Logger.Log(state, message, showMessage);
            }
        }

        //====================================================================
        /// <summary>
        /// Recupera l'indirizzo da cui comincia la memoria riservata alla variabile.
        /// </summary>
        /// <param name="var"></param>
        /// <returns></returns>
        public int GetStartMemoryAddress(PxDebugVariable var)
        {
            // Returns 0 when there are no areas, when var is null or when its MemType has no area.
            // Callers treat 0 as unresolved, so a variable in an area that starts at address 0 is
            // reported as unresolvable.
            if (this.Settings.MemoryAreas.Count == 0)
            {
                return 0;
            }

            if (var == null)
            {
                return 0;
            }

            if (!this.Settings.MemoryAreas.ContainsKey(var.MemType))
            {
                return 0;
            }

            return this.Settings.MemoryAreas[var.MemType].StartAddr;
        }

        //====================================================================
        /// <summary>
        /// Lettura del valore.
        /// </summary>
        /// <param name="var"></param>
        public object ReadVariableValue(PxDebugVariable var)
        {
            // On success the value is returned boxed in its C# type. The string "n/a" is returned
            // when var is null, nothing is connected, the address can't be resolved, the read
            // fails or VarType has no case.
            if (var == null)
            {
                return "n/a";
            }

            if (this.IsConnected != true)
            {
                return "n/a";
            }

            // Se il MemoryAddress è '0', allora è necessario ricostruire l'indirizzo.
            int addr = var.MemoryAddress;
            // MemoryAddress 0 marks a variable not yet resolved. Its address is the area start
            // plus Offset, plus ByteDimension × VectorIndex for a non-bit array element: start
            // 0x1000, Offset 16, ByteDimension 4 and VectorIndex 3 give 0x101C. The result is
            // stored back in var.MemoryAddress, so later calls skip this step.
            if (addr == 0)
            {
                // Ricalcolo l'indirizzo della variabile in base alla memoria.
                addr = this.GetStartMemoryAddress(var);
                if (addr == 0)
                {
                    return "n/a";
                }

                // Ricalcolo di nuovo l'indirizzo.
                int newAddr = addr + var.Offset;
                // VectorIndex is not applied to bit variables. Their bit is picked later by
                // BitIndex, inside a word ByteDimension bytes wide.
                if (!var.IsBit && var.VectorIndex >= 0)
                {
                    newAddr += (var.ByteDimension * var.VectorIndex);
                }

                addr = newAddr;
            }

            // Imposto il nuovo indirizzo della variabile.
            var.MemoryAddress = addr;

            // Lettura della variabile.
            switch (var.VarType)
            {
                // ByteDimension gives the width of the word holding the bit (1, 2 or 4 bytes) and
                // BitIndex the bit within it. Any other width reads nothing and still yields
                // false.
                case PxDebugVariable.VariableType.BIT:
                    {
                        bool ret;
                        if (this.ReadBit(var.MemoryAddress, var.ByteDimension, var.BitIndex, out ret) == PxDebuggerCode.READ_OK)
                        {
                            return ret;
                        }

                        break;
                    }

                // CHAR reads one byte reinterpreted as signed, so 0xFF gives -1. UCHAR keeps the
                // same byte unsigned.
                case PxDebugVariable.VariableType.CHAR:
                    {
                        sbyte ret;
                        if (this.ReadChar(var.MemoryAddress, 0, out ret) == PxDebuggerCode.READ_OK)
                        {
                            return ret;
                        }

                        break;
                    }

                case PxDebugVariable.VariableType.UCHAR:
                    {
                        byte ret;
                        if (this.ReadByte(var.MemoryAddress, 0, out ret) == PxDebuggerCode.READ_OK)
                        {
                            return ret;
                        }

                        break;
                    }

                // INT and UINT are 16-bit reads, signed and unsigned. LONG is a 32-bit signed
                // read.
                case PxDebugVariable.VariableType.INT:
                    {
                        short ret;
                        if (this.ReadInt16(var.MemoryAddress, 0, out ret) == PxDebuggerCode.READ_OK)
                        {
                            return ret;
                        }

                        break;
                    }

                case PxDebugVariable.VariableType.UINT:
                    {
                        ushort ret;
                        if (this.ReadUInt16(var.MemoryAddress, 0, out ret) == PxDebuggerCode.READ_OK)
                        {
                            return ret;
                        }

                        break;
                    }

                case PxDebugVariable.VariableType.LONG:
                    {
                        int ret;
                        if (this.ReadInt32(var.MemoryAddress, 0x01, out ret) == PxDebuggerCode.READ_OK)
                        {
                            return ret;
                        }

                        break;
                    }

                // FLOAT is an 8-byte read returned as a double.
                case PxDebugVariable.VariableType.FLOAT:
                    {
                        double ret;
                        if (this.ReadFloat(var.MemoryAddress, 0x01, out ret) == PxDebuggerCode.READ_OK)
                        {
                            return ret;
                        }

                        break;
                    }
            }

            // Reached after a failed read or for a VarType with no case.
            return "n/a";
        }

        //====================================================================
        /// <summary>
        /// Scrive il valore della variabile.
        /// </summary>
        /// <param name="var"></param>
        /// <param name="val"></param>
        public void WriteVariableValue(PxDebugVariable var, object val)
        {
            // Returns silently on a null var, on no connection or on an unresolvable address.
            // Conversion failures are only logged.
            if (var == null)
            {
                return;
            }

            if (this.IsConnected != true)
            {
                return;
            }

            // Se il MemoryAddress è '0', allora è necessario ricostruire l'indirizzo.
            int addr = var.MemoryAddress;
            // The address is resolved exactly as in ReadVariableValue, and the result is also
            // stored in var.MemoryAddress.
            if (addr == 0)
            {
                // Ricalcolo l'indirizzo della variabile in base alla memoria.
                addr = this.GetStartMemoryAddress(var);
                if (addr == 0)
                {
                    return;
                }

                // Ricalcolo di nuovo l'indirizzo.
                int newAddr = addr + var.Offset;
                if (!var.IsBit && var.VectorIndex >= 0)
                {
                    newAddr += (var.ByteDimension * var.VectorIndex);
                }

                addr = newAddr;
            }

            // Imposto il nuovo indirizzo della variabile.
            var.MemoryAddress = addr;

            // Scrittura della variabile.
            switch (var.VarType)
            {
                case PxDebugVariable.VariableType.BIT:
                    {
                        // Each case converts val with System.Convert. A string that doesn't parse,
                        // or a value out of range for the type, throws; the catch then logs the
                        // message as an Error without showing it, and nothing is written. For
                        // example, 300 for a UCHAR overflows a byte.
                        try
                        {
                            bool tmp = System.Convert.ToBoolean(val);
                            // A bit write reads the containing word, changes one bit and writes
                            // the word back, as done in WriteBit.
                            this.WriteBit(var.MemoryAddress, var.ByteDimension, var.BitIndex, tmp);
                        }
                        catch (Exception ex)
                        {
                            if (this.Provider != null && this.Provider.Logger != null)
                            {
                                this.Provider.Logger.Log(PxDebugLogState.Error, ex.Message, false);
                            }
                        }

                        break;
                    }

                case PxDebugVariable.VariableType.CHAR:
                    {
                        try
                        {
                            sbyte tmp = System.Convert.ToSByte(val);
                            // The signed value travels as its two's-complement byte. In the
                            // default unchecked context, -1 becomes char 0xFFFF here and then byte
                            // 0xFF in WriteChar.
                            this.WriteChar(var.MemoryAddress, (char)tmp);
                        }
                        catch (Exception ex)
                        {
                            if (this.Provider != null && this.Provider.Logger != null)
                            {
                                this.Provider.Logger.Log(PxDebugLogState.Error, ex.Message, false);
                            }
                        }

                        break;
                    }

                case PxDebugVariable.VariableType.UCHAR:
                    {
                        try
                        {
                            byte tmp = System.Convert.ToByte(val);
                            this.WriteByte(var.MemoryAddress, tmp);
                        }
                        catch (Exception ex)
                        {
                            if (this.Provider != null && this.Provider.Logger != null)
                            {
                                this.Provider.Logger.Log(PxDebugLogState.Error, ex.Message, false);
                            }
                        }

                        break;
                    }

                case PxDebugVariable.VariableType.INT:
                    {
                        try
                        {
                            short tmp = System.Convert.ToInt16(val);
                            this.WriteInt16(var.MemoryAddress, tmp);
                        }
                        catch (Exception ex)
                        {
                            if (this.Provider != null && this.Provider.Logger != null)
                            {
                                this.Provider.Logger.Log(PxDebugLogState.Error, ex.Message, false);
                            }
                        }

                        break;
                    }

                case PxDebugVariable.VariableType.UINT:
                    {
                        try
                        {
                            ushort tmp = System.Convert.ToUInt16(val);
                            this.WriteUInt16(var.MemoryAddress, tmp);
                        }
                        catch (Exception ex)
                        {
                            if (this.Provider != null && this.Provider.Logger != null)
                            {
                                this.Provider.Logger.Log(PxDebugLogState.Error, ex.Message, false);
                            }
                        }

                        break;
                    }

                case PxDebugVariable.VariableType.LONG:
                    {
                        try
                        {
                            int tmp = System.Convert.ToInt32(val);
                            this.WriteInt32(var.MemoryAddress, tmp);
                        }
                        catch (Exception ex)
                        {
                            if (this.Provider != null && this.Provider.Logger != null)
                            {
                                this.Provider.Logger.Log(PxDebugLogState.Error, ex.Message, false);
                            }
                        }

                        break;
                    }
                case PxDebugVariable.VariableType.FLOAT:
                    {
                        try
                        {
                            // Only the FLOAT conversion is given a format provider, Provider.NI.
                            // The other cases use Convert's default.
                            double tmp = System.Convert.ToDouble(val, this.Provider.NI);
                            this.WriteFloat(var.MemoryAddress, tmp);
                        }
                        catch (Exception ex)
                        {
                            if (this.Provider != null && this.Provider.Logger != null)
                            {
                                this.Provider.Logger.Log(PxDebugLogState.Error, ex.Message, false);
                            }
                        }

                        break;
                    }
            }
        }

        #endregion

        #region Gestione comunicazione verso la scheda

        //====================================================================
        /// <summary>
        /// Stabilisce una connessione.
        /// </summary>
        /// <returns></returns>
        public bool Connect()
        {
            // ErrorMessage is cleared on every call, so after a false return it holds this
            // attempt's reason.
            this.ErrorMessage = string.Empty;

            // Se la comunicazione è già stata settata, non ha senso fare la connect.
            if (this._comm != null)
            {
                // When already connected this returns true without applying any changed Settings.
                // Disconnect first to reconnect with new ones.
                return true;
            }

            // Crea la comunicazione della tipologia richiesta.
            _comm = CommManagerFactory.CreateManager(this.Settings.ConnectionType);
            // A null manager means the factory did not accept Settings.ConnectionType, and nothing
            // is opened.
            if (_comm == null)
            {
                this.ErrorMessage = "Invalid connection type";
                return false;
            }

            bool ret = true;

            try
            {
                // Impostazioni di connessione.
                ConnectionSettings cs = new ConnectionSettings();
                // Enum.Parse is case-sensitive here and throws for a name that is not in
                // CommunicationType. The catch below then stores its message and clears _comm.
                cs.ConnectionType = (CommunicationType)Enum.Parse(typeof(CommunicationType), this.Settings.ConnectionType);
                cs.TargetName = this.Settings.TargetName;
                cs.IpAddress = this.Settings.IpAddress;
                cs.IpPort = this.Settings.IpPort;
                cs.CommPort = this.Settings.CommPort;
                cs.Baudrate = this.Settings.Baudrate;
                cs.Timeout = this.Settings.Timeout;

                // Connessione (apertura porta).
                ret = this._comm.Connect(cs);
                // On failure the manager's own error text is kept, and _comm is cleared so
                // IsConnected stays false.
                if (!ret)
                {
                    this.ErrorMessage = _comm.ErrorMessage;
                    this._comm = null;
                }
                else
                {
                    // Recupero la porta in esame. 
                    int port = cs.IpPort;
                    // Only an Ethernet link passes its IpPort; every other link passes -1, so the
                    // factory returns PxDebuggerProtocolBase for it. Protocol is assigned before
                    // the polling thread starts, since every read returns NO_COMM while Protocol
                    // is null.
                    if (cs.ConnectionType != CommunicationType.ETHERNET)
                    {
                        port = -1;
                    }

                    // Istanzio il protocollo della connessione.
                    this.Protocol = PxProtocolFactory.CreateProtocol(port);

                    // Avvio la lettura variabili a runtime.
                    this.StartRead();
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown while building the settings or connecting leaves the
                // debugger disconnected, with the exception's message.
                this.ErrorMessage = ex.Message;
                this._comm = null;
                ret = false;
            }

            return ret;
        }

        //====================================================================
        /// <summary>
        /// Semplice ricostruzione dati: per scrivere il numero di byte da leggere alla locazione giusta.
        /// </summary>
        public void ResetLogIterator()
        {
            // This must run before ReadNextLogInfo or ResetLogInfo, because until then the log
            // addresses are 0 and the size table is empty. Settings.MemoryAreas must contain
            // LOG_MEMORY, since it is indexed here without a ContainsKey check.
            this.readOffset = 0;
            this.startAddr = Settings.MemoryAreas[PxDebugMemoryIds.LOG_MEMORY].StartAddr;
            // The 16-bit fill size sits in the two bytes right after the area's EndAddr; an
            // EndAddr of 0x21FF puts it at 0x2200.
            this.lenLogInfoAddr = Settings.MemoryAreas[PxDebugMemoryIds.LOG_MEMORY].EndAddr + 1;

            if (_logItemDimension == null)
            {
                _logItemDimension = new List<int>();
            }

            _logItemDimension.Clear();

            // The table is indexed by DataType 0 to 7. Sizes 0 and 6 match no case in
            // ReadNextLogInfo, so items of those types get no value and consume no bytes.
            _logItemDimension.AddRange(new int[] {
                0, 1, 1, 2, 2, 4, 4, 6
                });
        }

        //====================================================================
        public PxDebugLogInfo ReadNextLogInfo()
        {
            // Each call decodes one record. An empty PxDebugLogInfo is returned when disconnected,
            // or when readOffset equals the board's fill size.
            PxDebugLogInfo p = new PxDebugLogInfo();

            if (this.IsConnected == false)
            {
                return p;
            }

            ushort availableSize = 0;
            // The return codes of the reads in this method are not checked, and readOffset
            // advances by the nominal size whatever a read returns.
            this.ReadUInt16(this.lenLogInfoAddr, 0, out availableSize);
            // A record at startAddr + readOffset holds a 4-byte time, a 1-byte type and a 1-byte
            // item count, followed by the item data. From readOffset 0, the time is at bytes 0 to
            // 3, the type at 4, the count at 5, and the items start at 6.
            if (this.readOffset != availableSize)
            {
                // Time.
                int time = 0;
                this.ReadInt32(this.startAddr + this.readOffset, 0, out time);
                this.readOffset += 4;

                byte logType = 0;
                this.ReadByte(this.startAddr + this.readOffset, 0, out logType);
                this.readOffset++;

                byte itemCount = 0;
                this.ReadByte(this.startAddr + this.readOffset, 0, out itemCount);
                this.readOffset++;

                string description = "";

                // A type with no definition in LogDatas is shown as its itemCount raw bytes in
                // hex: bytes 0x0A and 0xFF give "[0A][FF]".
                if (this.LogDatas.ContainsKey(logType) == false)
                {
                    // Lettura dei dati in esadecimale.
                    for (int j = 0; j < itemCount; j++)
                    {
                        byte itemByte = 0;
                        this.ReadByte(this.startAddr + this.readOffset, 0, out itemByte);
                        this.readOffset += 1;
                        description += ("[" + itemByte.ToString("X2") + "]");
                    }
                }
                else
                {
                    // For a known type the item layout comes from the definition's Items, not from
                    // itemCount. Each item is read using the size from GetLogItemDimension and
                    // stored in its Value, and the record text is then the clone's ToString().
                    PxDebugLogData ald = LogDatas[logType].Clone();
                    description = ald.Description;

                    // With no Items, the record text is just the definition's Description.
                    if (ald.Items != null && ald.Items.Count > 0)
                    {
                        foreach (PxDebugLogItem a in ald.Items)
                        {
                            int dim = this.GetLogItemDimension(a);

                            // Sizes other than 1, 2 and 4 read nothing and leave readOffset
                            // unchanged.
                            switch (dim)
                            {
                                case 1:
                                    {
                                        byte res = 0;
                                        this.ReadByte(this.startAddr + this.readOffset, 0, out res);
                                        this.readOffset += 1;
                                        a.Value = res;
                                        break;
                                    }
                                case 2:
                                    {
                                        ushort res = 0;
                                        this.ReadUInt16(this.startAddr + this.readOffset, 0, out res);
                                        this.readOffset += 2;
                                        a.Value = res;
                                        break;
                                    }
                                case 4:
                                    {
                                        int res = 0;
                                        this.ReadInt32(this.startAddr + this.readOffset, 0, out res);
                                        this.readOffset += 4;
                                        a.Value = res;
                                        break;
                                    }
                            }
                        }

                        description = ald.ToString();
                    }
                }

                // p is rebuilt here, so the instance created at the top is returned only when no
                // record was read.
                p = new PxDebugLogInfo();
                p.Time = time;
                p.LogType = logType;
                p.Description = description;
            }

            return p;
        }

        //====================================================================
        /// <summary>
        /// Resetta il log di sistema.
        /// </summary>
        /// <returns></returns>
        public bool ResetLogInfo()
        {
            // Writes 0 to the fill size at lenLogInfoAddr, then restarts the iterator so that
            // readOffset 0 matches it. lenLogInfoAddr must already have been set by
            // ResetLogIterator. False comes back when disconnected, or when WriteUInt16 finds
            // _comm or Protocol null.
            if (this.IsConnected != true)
            {
                return false;
            }

            ushort size = 0;
            if (this.WriteUInt16(this.lenLogInfoAddr, size) != true)
            {
                return false;
            }

            // Resetto l'iteratore.
            this.ResetLogIterator();

            return true;
        }

        //====================================================================
        /// <summary>
        /// Recupera la dimensione dell'item specificato.
        /// </summary>
        /// <param name="it"></param>
        /// <returns></returns>
        public int GetLogItemDimension(PxDebugLogItem it)
        {
            if (_logItemDimension == null)
            {
                return 0;
            }

            // A DataType past the end of the table gives size 0, which ReadNextLogInfo skips.
            if (it.DataType >= _logItemDimension.Count)
            {
                return 0;
            }

            return _logItemDimension[it.DataType];
        }

        //==========================
        /// <summary>
        /// Stabilisce se vi è una connessione aperta.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                // Reflects only whether _comm is set. It does not check that the link is still up
                // or that Protocol is assigned.
                return (this._comm != null);
            }
        }

        //====================================================================
        /// <summary>
        /// Disconnette la comunicazione.
        /// </summary>
        /// <returns></returns>
        public bool Disconnect()
        {
            // Returns true when already disconnected. Otherwise the polling thread is stopped and
            // waited for before the manager is closed and cleared, so no poll is still running
            // when the link closes. StopRead waits without a limit, so this must not be called
            // from the polling thread itself.
            if (this._comm == null)
            {
                return true;
            }

            // Chiudo l'attività di lettura.
            this.StopRead();

            // Chiude la comunicazione.
            this._comm.Disconnect();

            // Resetto la comm.
            this._comm = null;

            return true;
        }

        //====================================================================
        /// <summary>
        /// Avvia il thread di lettura livelli a runtime.
        /// </summary>
        public void StartRead()
        {
            // A thread that already exists is kept; StopRead must clear it before polling can
            // start again.
            if (this._rdThread != null)
            {
                return;
            }

            try
            {
                // If the thread cannot be created or started, the message goes to ErrorMessage and
                // _rdThread is cleared. Connect still returns true in that case.
                this._rdThread = new PxDebugThread(this);
                this._rdThread.Start();
            }
            catch (Exception ex)
            {
                this._rdThread = null;
                this.ErrorMessage = ex.Message;
            }
        }

        //====================================================================
        /// <summary>
        /// Ferma il thread di lettura livelli a runtime.
        /// </summary>
        public void StopRead()
        {
            if (this._rdThread == null)
            {
                return;
            }

            // Stop() waits with no time limit until the thread's loop has ended, and only then is
            // the reference dropped.
            this._rdThread.Stop();
            this._rdThread = null;
        }

        //====================================================================
        /// <summary>
        /// Lettura dei livelli a runtime.
        /// </summary>
        public void ReadValues()
        {
            // Called from the polling thread about every 100 ms. Provider reads its system
            // variables before the project variables.
            if (this.IsConnected == false)
            {
                return;
            }

            if (this.Provider != null)
            {
                this.Provider.ReadSystemVariablesValues();
                this.Provider.ReadVariablesValues();
            }
        }

        #endregion

        //====================================================================
        #region Funzioni di lettura/scrittura locazioni di memoria

        /// <summary>
        /// Lettura bit.
        /// </summary>
        /// <param name="addr"></param>
        /// <param name="dim"></param>
        /// <param name="idx"></param>
        /// <param name="ret"></param>
        /// <returns></returns>
        public virtual PxDebuggerCode ReadBit(int addr, int dim, int idx, out bool ret)
        {
            // ret stays false and the code stays READ_OK unless a read fails or idx is out of
            // range. A dim other than 1, 2 or 4 reads nothing and still returns READ_OK.
            ret = false;
            PxDebuggerCode retVal = PxDebuggerCode.READ_OK;

            switch (dim)
            {
                // dim picks the width of the word read at addr, and idx picks the bit, 0 being the
                // least significant. dim 1 allows 0 to 7, dim 2 allows 0 to 15 and dim 4 allows 0
                // to 31. For example, dim 1 and idx 3 on byte 0x08 give true.
                case 1:
                    {
                        if (idx < 0 || idx >= 8)
                        {
                            return PxDebuggerCode.INVALID_INDEX;
                        }

                        byte readVal;
                        retVal = this.ReadByte(addr, 0, out readVal);
                        if (retVal != PxDebuggerCode.READ_OK)
                        {
                            return retVal;
                        }

                        ret = (readVal & (1 << idx)) != 0;
                        break;
                    }

                case 2:
                    {
                        if (idx < 0 || idx >= 16)
                        {
                            return PxDebuggerCode.INVALID_INDEX;
                        }

                        ushort readVal;
                        retVal = this.ReadUInt16(addr, 0, out readVal);
                        if (retVal != PxDebuggerCode.READ_OK)
                        {
                            return retVal;
                        }

                        ret = (readVal & (1 << idx)) != 0;
                        break;
                    }

                case 4:
                    {
                        if (idx < 0 || idx >= 32)
                        {
                            return PxDebuggerCode.INVALID_INDEX;
                        }

                        int readVal;
                        retVal = this.ReadInt32(addr, 0, out readVal);
                        if (retVal != PxDebuggerCode.READ_OK)
                        {
                            return retVal;
                        }

                        // idx 31 tests the sign bit, since 1 << 31 is int.MinValue.
                        ret = (readVal & (1 << idx)) != 0;
                        break;
                    }
            }

            return PxDebuggerCode.READ_OK;
        }

        //====================================================================
        /// <summary>
        /// Lettura char.
        /// </summary>
        /// <param name="addr"></param>
        /// <param name="ret"></param>
        /// <returns></returns>
        public virtual PxDebuggerCode ReadChar(int addr, int page, out sbyte ret)
        {
            byte tmp;
            // The byte is reinterpreted, not range-checked, so 0x80 becomes -128. ReadByte's code
            // is returned unchanged.
            PxDebuggerCode res = this.ReadByte(addr, page, out tmp);

            ret = (sbyte)tmp;

            return res;
        }

        //====================================================================
        /// <summary>
        /// Lettura byte.
        /// </summary>
        /// <param name="addr"></param>
        /// <param name="ret"></param>
        /// <returns></returns>
        public virtual PxDebuggerCode ReadByte(int addr, int page, out byte ret)
        {
            // A null _comm or Protocol gives NO_COMM before the lock is taken. The protocol call
            // itself runs under _lockObject so that polling and caller requests take turns on the
            // link. The other typed reads and writes follow the same pattern.
            if (_comm == null)
            {
                ret = 0;
                return PxDebuggerCode.NO_COMM;
            }

            if (this.Protocol == null)
            {
                ret = 0;
                return PxDebuggerCode.NO_COMM;
            }

            PxDebuggerCode res = PxDebuggerCode.READ_OK;
            lock (this._lockObject)
            {
                res = this.Protocol.ReadByte(_comm, addr, page, out ret);
            }

            return res;
        }

        //====================================================================
        /// <summary>
        /// Lettura Int16.
        /// </summary>
        /// <param name="addr"></param>
        /// <param name="ret"></param>
        /// <returns></returns>
        public virtual PxDebuggerCode ReadInt16(int addr, int page, out short ret)
        {
            ushort tmp;
            // The 16 bits are reinterpreted as signed, so 0xFFFE becomes -2.
            PxDebuggerCode res = this.ReadUInt16(addr, page, out tmp);

            ret = (short)tmp;

            return res;
        }

        //====================================================================
        /// <summary>
        /// Lettura UInt16.
        /// </summary>
        /// <param name="addr"></param>
        /// <param name="ret"></param>
        /// <returns></returns>
        public virtual PxDebuggerCode ReadUInt16(int addr, int page, out ushort ret)
        {
            // Same guards and locking as ReadByte.
            if (_comm == null)
            {
                ret = 0;
                return PxDebuggerCode.NO_COMM;
            }

            if (this.Protocol == null)
            {
                ret = 0;
                return PxDebuggerCode.NO_COMM;
            }

            PxDebuggerCode res = PxDebuggerCode.READ_OK;
            lock (this._lockObject)
            {
                res = this.Protocol.ReadUInt16(_comm, addr, page, out ret);
            }

            return res;
        }

        //====================================================================
        /// <summary>
        /// Lettura Int32.
        /// </summary>
        /// <param name="addr"></param>
        /// <param name="ret"></param>
        /// <returns></returns>
        public virtual PxDebuggerCode ReadInt32(int addr, int page, out int ret)
        {
            // Same guards and locking as ReadByte.
            if (_comm == null)
            {
                ret = 0;
                return PxDebuggerCode.NO_COMM;
            }

            if (this.Protocol == null)
            {
                ret = 0;
                return PxDebuggerCode.NO_COMM;
            }

            PxDebuggerCode res = PxDebuggerCode.READ_OK;

            lock (this._lockObject)
            {
                res = this.Protocol.ReadInt32(_comm, addr, page, out ret);
            }

            return res;
        }

        //====================================================================
        /// <summary>
        /// Lettura double.
        /// </summary>
        /// <param name="addr"></param>
        /// <param name="ret"></param>
        /// <returns></returns>
        public virtual PxDebuggerCode ReadFloat(int addr, int page, out double ret)
        {
            // Reads eight bytes and returns them as a double; same guards and locking as ReadByte.
            if (_comm == null)
            {
                ret = 0;
                return PxDebuggerCode.NO_COMM;
            }

            if (this.Protocol == null)
            {
                ret = 0;
                return PxDebuggerCode.NO_COMM;
            }

            PxDebuggerCode res = PxDebuggerCode.READ_OK;
            lock (this._lockObject)
            {
                res = this.Protocol.ReadFloat(_comm, addr, page, out ret);
            }

            return res;
        }

        //====================================================================
        /// <summary>
        /// Scrittura di un bit.
        /// </summary>
        /// <param name="addr"></param>
        /// <param name="dim"></param>
        /// <param name="idx"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public virtual bool WriteBit(int addr, int dim, int idx, bool val)
        {
            // Works by read-modify-write of the word holding the bit. Returns false for an idx
            // outside the word's width or for a failed read. A dim other than 1, 2 or 4 changes
            // nothing and returns true. The final write's result does not affect the return value.
            switch (dim)
            {
                case 1:
                    {
                        if (idx < 0 || idx >= 8)
                        {
                            return false;
                        }
                        byte curVal;
                        if (this.ReadByte(addr, 0, out curVal) != PxDebuggerCode.READ_OK)
                        {
                            return false;
                        }

                        if (val == false)
                        {
                            // Clearing ANDs with the inverted mask and setting ORs with the mask:
                            // on 0x0F, clearing idx 2 gives 0x0B and setting idx 4 gives 0x1F.
                            curVal = (byte)(curVal & (~(1 << idx)));
                        }
                        else
                        {
                            curVal = (byte)(curVal | (1 << idx));
                        }
                        this.WriteByte(addr, curVal);
                        break;
                    }
                case 2:
                    {
                        if (idx < 0 || idx >= 16)
                        {
                            return false;
                        }
                        ushort curVal;
                        if (this.ReadUInt16(addr, 0, out curVal) != PxDebuggerCode.READ_OK)
                        {
                            return false;
                        }

                        if (val == false)
                        {
                            // For example, setting idx 9 on 0x0001 gives 0x0201.
                            curVal = (ushort)(curVal & (~(1 << idx)));
                        }
                        else
                        {
                            curVal = (ushort)(curVal | (1 << idx));
                        }

                        this.WriteUInt16(addr, curVal);
                        break;
                    }
                case 4:
                    {
                        if (idx < 0 || idx >= 32)
                        {
                            return false;
                        }
                        int curVal;
                        if (this.ReadInt32(addr, 0, out curVal) != PxDebuggerCode.READ_OK)
                        {
                            return false;
                        }

                        // compute result
                        if (val == false)
                        {
                            // With idx 31 the mask is the sign bit, so setting that bit makes
                            // curVal negative.
                            curVal = curVal & ~(1 << idx);
                        }
                        else
                        {
                            curVal = curVal | (1 << idx);
                        }
                        this.WriteInt32(addr, curVal);
                        break;
                    }
            }

            return true;
        }

        //====================================================================
        /// <summary>
        /// Scrittura.
        /// </summary>
        /// <param name="addr"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public virtual bool WriteChar(int addr, char val)
        {
            // Only the low 8 bits of val are sent, so char 0x0141 is written as 0x41.
            return this.WriteByte(addr, (byte)val);
        }

        //====================================================================
        /// <summary>
        /// Scrittura byte.
        /// </summary>
        /// <param name="addr"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public virtual bool WriteByte(int addr, byte val)
        {
            // Returns false only for a missing _comm or Protocol. true means the frame was handed
            // to the protocol; the protocol's own return value is not used.
            if (_comm == null)
            {
                return false;
            }

            if (this.Protocol == null)
            {
                return false;
            }

            lock (this._lockObject)
            {
                this.Protocol.WriteByte(_comm, addr, val);
            }

            return true;
        }

        //====================================================================
        /// <summary>
        /// Scrittura Int16.
        /// </summary>
        /// <param name="addr"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public virtual bool WriteInt16(int addr, short val)
        {
            // Sent as its two's-complement pattern, so -2 becomes 0xFFFE.
            return this.WriteUInt16(addr, (ushort)val);
        }

        //====================================================================
        /// <summary>
        /// Scrittura UInt16.
        /// </summary>
        /// <param name="addr"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public virtual bool WriteUInt16(int addr, ushort val)
        {
            // Same guards and locking as WriteByte.
            if (_comm == null)
            {
                return false;
            }

            if (this.Protocol == null)
            {
                return false;
            }

            lock (this._lockObject)
            {
                this.Protocol.WriteUInt16(_comm, addr, val);
            }

            return true;
        }

        //====================================================================
        /// <summary>
        /// Scrittura Int32.
        /// </summary>
        /// <param name="addr"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public virtual bool WriteInt32(int addr, int val)
        {
            // Same guards and locking as WriteByte.
            if (_comm == null)
            {
                return false;
            }

            if (this.Protocol == null)
            {
                return false;
            }

            lock (this._lockObject)
            {
                this.Protocol.WriteInt32(_comm, addr, val);
            }

            return true;
        }

        //====================================================================
        /// <summary>
        /// Scrittura double.
        /// </summary>
        /// <param name="addr"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public virtual bool WriteFloat(int addr, double val)
        {
            // Same guards and locking as WriteByte. The byte order of the eight bytes is left to
            // the protocol's WriteFloat.
            if (_comm == null)
            {
                return false;
            }

            if (this.Protocol == null)
            {
                return false;
            }

            lock (this._lockObject)
            {
                this.Protocol.WriteFloat(_comm, addr, val);
            }

            return true;
        }

        #endregion
    }
}
