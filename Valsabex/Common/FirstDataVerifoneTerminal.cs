/*
 * Drives a payment terminal over a TCP socket. Connect opens the socket and performs a hello
 * exchange; SendSale sends a sale start and then polls for the finishing message; Disconnect
 * closes the socket. A message is a list of text fields, framed as a 2-byte big-endian length
 * followed by '|'-separated ASCII fields, and VerifoneMessage builds and parses these frames.
 * VerifoneTransaction keeps the messages of one sale and decodes the TLV block of the finishing
 * message into properties. Connect must succeed before SendSale, SendMessage or the receive
 * methods are called, because all of them use _socket directly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using LogClientInterface;

namespace Valsabex.Common
{
    public class FirstDataVerifoneTerminal : IDisposable
    {
        /// <summary>
        /// Message identifiers; each is sent or compared as the first field of a message, which
        /// MessageId returns.
        /// </summary>
        private const string Msg_ecr_hello = "2841011";
        private const string Msg_ecr_display = "2821000";
        private const string Msg_ecr_start = "2811011";
        private const string Msg_pinpad_wait = "2830110";
        private const string Msg_pos_finish = "2810000";
        private const string Msg_pinpad_display = "2820010";
        private const string Msg_pos_hello = "2840000";

        /// <summary>
        /// The value the fourth field of the finishing message must hold for IsConfirmed to be
        /// true.
        /// </summary>
        private const string PosFinishOk = "0000";

        /// <summary>
        /// Used only to join fields for log lines; GetBytes and the parsing constructor use their
        /// own '|' literals.
        /// </summary>
        private const char Separator = '|';

        /// <summary>
        /// Milliseconds, applied to both send and receive on each new socket; a receive that waits
        /// longer than this throws.
        /// </summary>
        private const int SocketTimeout = 30000;

        /// <summary>
        /// Optional; while it is null, no send, receive or failure lines are logged.
        /// </summary>
        public ILogClient Log = null;
        private readonly string _ip;
        private readonly int _port;
        private Socket _socket;

        public FirstDataVerifoneTerminal(string ip, int port)
        {
            _ip = ip;
            _port = port;
        }

        public void Dispose()
        {
            Disconnect();
        }

        /// <summary>
        /// Set from the fifth parameter of the hello response, and only after a hello succeeds.
        /// </summary>
        public string PosId { get; private set; }

        /// <summary>
        /// Sends the hello message, then looks for the hello response id in the first received
        /// batch. Success requires GetParam(2), the first field after the id, to be "0". Any other
        /// value, or no matching reply, returns false, and Connect then throws.
        /// </summary>
        private bool SendHello()
        {
            var messageHello = new VerifoneMessage(Msg_ecr_hello);
            messageHello.AddParam("0"); //Użyty port komunikacji: 0. Nie istotne dla komunikacji ssl/tcp.
            messageHello.AddParam();    //Zarezerwowane.
            messageHello.AddParam();    //Zarezerwowane.
            messageHello.AddParam();    //Zarezerwowane.
            messageHello.AddParam();    //Zarezerwowane.
            SendMessage(messageHello);

            var responseHello = ReceiveMessage(Msg_pos_hello);
            if (responseHello == null)
            {
                Log?.WriteLogEx("Verifone terminal, SendHello failed, response is empty");
                return false;
            }

            var responseParam2 = responseHello.GetParam(2);
            if (responseParam2 != "0")
            {
                var responseStr = string.Join(",", responseHello.MessageParams);
                Log?.WriteLogEx("Verifone terminal, SendHello failed, wrong status. Response: " + responseStr);
                return false;
            }

            PosId = responseHello.GetParam(5);
            return true;
        }

        /// <summary>
        /// The amount is truncated to minor units: 12.345 becomes 1234.5 and then 1234, sent as
        /// "000000001234". With isBlikPayment, batches are read until a pinpad display message
        /// arrives, and that message is answered with the accept message; other messages in those
        /// batches are discarded. The method then polls until a finish message arrives or a receive
        /// returns no decodable frames. In the second case the transaction is returned with
        /// IsFinished false. A receive timeout throws out of this method.
        /// </summary>
        public VerifoneTransaction SendSale(decimal pSaleAmount, bool isBlikPayment)
        {
            VerifoneTransaction transaction = new VerifoneTransaction();

            long saleAmount = (long)Math.Floor(pSaleAmount * 100);
            var messageSaleStart = transaction.CreateSaleStartMessage(saleAmount);
            SendMessage(messageSaleStart);

            bool isWaiting = true;
            if (isBlikPayment)
            {
                while (isWaiting)
                {
                    List<VerifoneMessage> messages = ReceiveMessages();
                    if (messages.Count > 0)
                    {
                        foreach (var message in messages)
                        {
                            if (message.MessageId == Msg_pinpad_display)
                            {
                                messageSaleStart = transaction.CreateBlikAccept();
                                SendMessage(messageSaleStart);
                                isWaiting = false;
                                // Leaves only the foreach; isWaiting being false then ends the
                                // outer loop.
                                break;
                            }
                        }
                    }
                    else
                    {
                        // An empty batch ends the wait without sending the accept message.
                        isWaiting = false;
                    }
                }
                System.Threading.Thread.Sleep(100);
            }

            isWaiting = true;
            while (isWaiting)
            {
                List<VerifoneMessage> messages = ReceiveMessages();
                if (messages.Count > 0)
                {
                    foreach (var message in messages)
                    {
                        if (message.MessageId == Msg_pos_finish)
                        {
                            transaction.SetMessageFinish(message);
                            isWaiting = false;
                            break;
                        }
                    }
                }
                else
                {
                    isWaiting = false;
                }
                // Pause between polls; it also runs once after the batch that held the finishing
                // message, before the method returns.
                System.Threading.Thread.Sleep(500);
            }

            return transaction;
        }

        #region Tags

        /// <summary>
        /// One protocol message held as a list of string fields, where field 0 is the message id; a
        /// null field is serialized as empty text between separators.
        /// </summary>
        public class VerifoneMessage
        {
            public List<string> MessageParams = new List<string>();

            public VerifoneMessage(string pMessageId)
            {
                MessageParams.Add(pMessageId);
            }

            /// <summary>
            /// Decodes the text of one frame after its length prefix; the first Split element is the
            /// empty text before the first '|', so it is dropped.
            /// </summary>
            public VerifoneMessage(byte[] pMessageByte, int pMessageStart, int pMessageLength)
            {
                string message = Encoding.ASCII.GetString(pMessageByte, pMessageStart, pMessageLength);
                string[] messageParams = message.Split('|');

                for (int i = 1; i < messageParams.Length; i++)
                {
                    MessageParams.Add(messageParams[i]);
                }
            }

            #region Helpers
            public void AddParam()
            {
                this.AddParam(null);
            }

            public void AddParam(string param)
            {
                MessageParams.Add(param);
            }

            /// <summary>
            /// Right-pads with spaces to exactly length characters and throws when the text is
            /// longer; for example, "AB" with length 4 becomes "AB  ".
            /// </summary>
            public void AddParam(string param, int length)
            {
                if (param.Length > length)
                    throw new Exception($"MessageId {MessageId}; Zbyt długi argument {param.Length}; Wartość: '{param}'; Maksymalna długość: {length}");

                param = param.PadRight(length, ' ');
                AddParam(param);
            }

            /// <summary>
            /// Zero-pads on the left using a custom format made of length zeros, so 42 with length
            /// 5 gives "00042". Unlike the string overload, this one has no length check, so a
            /// longer number produces more than length characters.
            /// </summary>
            public void AddParam(long param, int length)
            {
                string format = new String('0', length);
                AddParam(param.ToString(format));
            }

            /// <summary>
            /// Builds "|f0|f1|...|fn|" and prefixes it with its length as two big-endian bytes; the
            /// length counts only the text after the prefix. Example: fields ["A","B"] give
            /// "|A|B|", whose length is 5, so the frame is 0x00 0x05 followed by those five
            /// characters. Returns null when there are no fields.
            /// </summary>
            public byte[] GetBytes()
            {
                string retValStr = "";
                foreach (var param in MessageParams)
                {
                    retValStr += $"{'|'}{param}";
                }

                if (!string.IsNullOrEmpty(retValStr))
                {
                    retValStr = $"{retValStr}{'|'}";

                    // Reversed on little-endian hosts so the high byte goes first, which is the
                    // order ReceiveMessages reads.
                    byte[] sizeBytes = BitConverter.GetBytes((UInt16)retValStr.Length);
                    if (BitConverter.IsLittleEndian)
                    {
                        Array.Reverse(sizeBytes);
                    }
                    string sizeStr = Encoding.ASCII.GetString(sizeBytes);
                    retValStr = $"{sizeStr}{retValStr}";
                    return Encoding.ASCII.GetBytes(retValStr);
                }
                return null;
            }

            /// <summary>
            /// Indexes are 1-based: GetParam(1) is the message id and GetParam(2) the first field
            /// after it. An index past the last field throws an exception whose text includes the
            /// message id.
            /// </summary>
            public string GetParam(int id)
            {
                id--;
                if (MessageParams.Count <= id)
                    throw new Exception($"MessageId {MessageId}; Brak argumentu {id}");

                return MessageParams[id];
            }

            /// <summary>
            /// Empty when the message has no fields, as with a received frame whose length is 1.
            /// </summary>
            public string MessageId
            {
                get
                {
                    if (MessageParams.Count == 0)
                        return "";
                    else
                        return MessageParams[0];
                }
            }
            #endregion
        }
        #endregion

        #region ResponseFinish

        /// <summary>
        /// Maps each known tag, written in hex characters, to how many characters hold its length
        /// field in the finishing message. Two-character tags are tried first, and none of the
        /// four-character tags here begins with a two-character key, so every tag is read
        /// unambiguously.
        /// </summary>
        private static readonly Dictionary<string, int> MessageFinishTLVList = new Dictionary<string, int>()
        {
            {"9F21", 2}, //Czas lokalny transakcji
            {"9A", 2}, //Data lokalna transakcji
            {"1A04", 4}, //CardName
            {"1A05", 4}, //NumberMasked
            {"5F34", 2}, //PAN Sequence Number
            {"1A07", 4}, //Authorization source
            {"1A08", 4}, //AuthorizationCode
            {"9F03", 2}, //Amount, Other
            {"1A1B", 4}, //AmountCurrency
            {"1A0A", 4}, //AcquirerId
            {"1A0B", 4}, //Batch number
            {"1A0C", 4}, //MaskedPANandPSN
            {"4F", 2}, //AID
            {"9F26", 2}, //ApplicationCryptogram
            {"9F12", 2}, //ApplicationPreferredName
            {"50", 2}, //ApplicationLabel
            {"9F02", 2}, //Amount, Authorised (Numeric)
            {"8A", 2}, //AuthorisationResponseCode
            {"9C", 2}, //TransactionType
            {"1A06", 4}, //CardReadType
            {"1A0D", 4}, //CardDate
            {"1A0E", 4}, //Mark
            {"1A0F", 4}, //Model
            {"1A10", 4}, //MethodData
            {"1A11", 4}, //MethodVersion
            {"1A13", 4}, //ModelFromResponse
            {"1A14", 4}, //MSDData
            {"9F36", 2}, //ATC
            {"1A15", 4}, //OfflineFlowIndicator
            {"1A16", 4}, //AcceptanceTime
            {"1A17", 4}, //TransactionDenialText
            {"1A18", 4}, //ThirdPartyDataFirstdataBody
            {"1A19", 4}, //TVR
            {"1A1A", 4}, //VersionBitmask
            {"1A1C", 4}, //CardAcceptorName
            {"1A1D", 4}, //CardAcceptorAddress1
            {"1A1E", 4}, //CardAcceptorAddress2
            {"1A1F", 4}, //MID
            {"1A20", 4}, //TID
            {"84", 2}, //DFName
            {"1B01", 4}, //InvoiceNumber
            {"1B02", 4}, //TicketNumber
            {"1B03", 4}, //CensoredPAN
            {"1B04", 4}, //AppVersion
            {"8E", 2}, //CVM
            {"1B08", 4}, //CVMBitmask
            {"9F27", 2}, //CID
            {"1B05", 4}, //IsoField59CeskaSporitelna
            {"1B06", 4}, //IsoField59ElavonAtmosSales
            {"1B07", 4}  //IsoField59ElavonV2
        };
        #endregion

        /// <summary>
        /// State of one sale: the start message, the optional accept message, the finish message
        /// and the tag values decoded from the finish message. The getters read those values, and a
        /// tag that is absent yields empty text before any formatting.
        /// </summary>
        public class VerifoneTransaction
        {
            public VerifoneMessage _messagePosFinish;
            public VerifoneMessage _messagePosStart;
            public VerifoneMessage _blikAccept;
            public Dictionary<string, string> _messageFinishTLV = new Dictionary<string, string>();

            /// <summary>
            /// Builds the sale start message from the sale type, the 12-digit amount, seven empty
            /// optional fields and a final "0", and keeps it in _messagePosStart.
            /// </summary>
            public VerifoneMessage CreateSaleStartMessage(long saleAmount)
            {
                _messagePosStart = new VerifoneMessage(Msg_ecr_start);
                _messagePosStart.AddParam("00");      //Typ transakcji: 00=sprzedaż
                _messagePosStart.AddParam(saleAmount, 12);      //Kwota w groszach/centach (12 znaków bez kropki i przecinka, np. 000000010000 - 100 złotych)
                _messagePosStart.AddParam();       //Currency Code (maksymalnie 3). Zostawić puste dla wartości domyślnej.
                _messagePosStart.AddParam();       //Numer ewidencyjny transakcji ECR. Zostawić puste. FirstData wygeneruje automatycznie.
                _messagePosStart.AddParam();       //Purchase Number (maksymalnie 18). Zostawić puste dla wartośći domyślnej.
                _messagePosStart.AddParam();       //Notatki Acquirera (maksymalnie 24). Zostawić puste dla wartości domyślnej.
                _messagePosStart.AddParam();       //RRN (maksymalnie 12). Zostawić puste dla wartości domyślnej.
                _messagePosStart.AddParam();       //Cash Back (maksymalnie 12). Zostawić puste dla wartości domyślnej.
                _messagePosStart.AddParam();       //Pole tłumaczenia (maksymalnie 50). Zostawić puste dla wartości domyślnej.
                _messagePosStart.AddParam("0");       //Typ tankowania. Zawsze 0.
                return _messagePosStart;
            }

            /// <summary>
            /// Builds the screen reply sent while SendSale waits in its isBlikPayment loop, with
            /// three fixed fields.
            /// </summary>
            public VerifoneMessage CreateBlikAccept()
            {
                _blikAccept = new VerifoneMessage(Msg_ecr_display);
                _blikAccept.AddParam("01");       //ID ekranu: 0x0001=ekran BLIK  Duży ekran BLIK
                _blikAccept.AddParam("001");      //status ekranu: 001 = zaakceptowany
                _blikAccept.AddParam("0");        //ekrany opcjonalne: brak
                return _blikAccept;
            }

            /// <summary>
            /// Walks a string of hex characters as tag, length, value triples. A tag is read as 2
            /// characters and, if that is unknown, re-read as 4; an unknown 4-character tag throws.
            /// The length field, converted by gm.cIntHex, is doubled to give a count of hex
            /// characters, and a negative length or one that runs past the end throws. For example,
            /// in "4F02A0B1" the tag "4F" has a two-character length field "02"; if that converts
            /// to 2, the value is the next four characters, "A0B1". A tag that appears twice makes
            /// Dictionary.Add throw.
            /// </summary>
            public void MessageFinishDecodeTLVBlock(string tlvBlock)
            {
                if (string.IsNullOrEmpty(tlvBlock)) return;

                int pos = 0;
                while (pos < tlvBlock.Length)
                {
                    // Sprawdź czy 2-bajtowy tag. W przeciwnym razie będzie 4-bajtowy.
                    if (pos + 2 > tlvBlock.Length)
                    {
                        throw new Exception($"Błędny tag na pozycji {pos}");
                    }
                    string tagId = tlvBlock.Substring(pos, 2);
                    if (!MessageFinishTLVList.ContainsKey(tagId))
                    {
                        if (pos + 4 > tlvBlock.Length)
                        {
                            throw new Exception($"Błędny tag na pozycji {pos}");
                        }
                        tagId = tlvBlock.Substring(pos, 4);
                    }

                    if (!MessageFinishTLVList.ContainsKey(tagId))
                    {
                        throw new Exception($"Błędny tag na pozycji {pos}");
                    }

                    // Długość [2] lub [4] bajty
                    int tagLengthSize = MessageFinishTLVList[tagId];
                    // pos now points past the tag, at the start of its length field.
                    pos += tagId.Length;
                    if (pos + tagLengthSize > tlvBlock.Length)
                    {
                        throw new Exception($"Błędna długość tagu {tagId} na pozycji {pos}");
                    }
                    string tagLengthStr = tlvBlock.Substring(pos, tagLengthSize);
                    int tagLength = gm.cIntHex(tagLengthStr) * 2; ;

                    pos += tagLengthSize;
                    // Rejecting a bad length here reports the tag and position, instead of letting
                    // Substring throw ArgumentOutOfRangeException.
                    if (tagLength < 0 || tagLength > tlvBlock.Length - pos)
                    {
                        throw new Exception($"Błędna długość tagu {tagId} na pozycji {pos}");
                    }
                    string tagBlock = tlvBlock.Substring(pos, tagLength);
                    pos += tagLength;

                    _messageFinishTLV.Add(tagId, tagBlock);
                }
            }
            /// <summary>
            /// After Asserts.Assert checks the message id, stores the message and rebuilds the tag
            /// values from its sixth field, GetParam(6). Earlier values are cleared first, so a
            /// reused transaction holds only this message's tags. A message with fewer than six
            /// fields leaves the tag map empty.
            /// </summary>
            public void SetMessageFinish(VerifoneMessage message)
            {
                Asserts.Assert(message.MessageId == Msg_pos_finish, $"Nieprawidłowy typ wiadomości pos_finish: {message.MessageId}");
                _messagePosFinish = message;
                _messageFinishTLV.Clear();

                if (_messagePosFinish.MessageParams.Count >= 6)
                {
                    string tlvBlock = _messagePosFinish.GetParam(6);
                    MessageFinishDecodeTLVBlock(tlvBlock);
                }
            }

            #region GetTLV
            private string GetTLVValue(string tagId)
            {
                if (_messageFinishTLV.ContainsKey(tagId))
                {
                    return _messageFinishTLV[tagId];
                }
                return "";
            }

            /// <summary>
            /// Turns each pair of hex digits into one character with that code; for example, "4142"
            /// gives "AB". A trailing odd digit is ignored, and a non-hex pair makes Int32.Parse
            /// throw FormatException.
            /// </summary>
            private string GetTLVValueHex(string tagId)
            {
                string hex = GetTLVValue(tagId);
                string result = "";
                for(int i = 0; i + 2 <= hex.Length; i += 2)
                {
                    int byteAsInt = Int32.Parse(hex.Substring(i, 2), NumberStyles.HexNumber);
                    result += ((char)byteAsInt).ToString();
                }
                return result;
            }
            #endregion

            #region Properties
            public string AID => GetTLVValue("4F");
            public decimal AmountAuthorized => gm.cDecNull(GetTLVValue("9F02"));
            /// <summary>
            /// Divides the authorised amount by 100, formats it with two decimals and replaces a
            /// comma with a dot, so cultures that use a comma still produce a dot. For example,
            /// 1234 gives "12.34", followed by a space and the currency text.
            /// </summary>
            public string AmountAutorizedString => $"{String.Format("{0:0.00}", AmountAuthorized / 100).Replace(",", ".")} {AmountCurrency}";
            public string AmountCurrency => GetTLVValueHex("1A1B");
            public string AuthorizationCode => GetTLVValueHex("1A08");
            public string AuthorizationSource => GetTLVValueHex("1A07");
            public string CardAcceptorAddress1 => GetTLVValueHex("1A1D");
            public string CardAcceptorAddress2 => GetTLVValueHex("1A1E");
            public string CardAcceptorName => GetTLVValueHex("1A1C");
            public string CardDate => GetTLVValueHex("1A0D");
            public string CardName => GetTLVValueHex("1A04");
            public string CardNumberMasked => GetTLVValueHex("1A05");
            public string CardReadType => GetTLVValueHex("1A06");
            public string DFName => GetTLVValue("84");
            public string InvoiceNumber => GetTLVValueHex("1B01");
            /// <summary>
            /// Reads the fourth field of the finish message; GetParam throws when that message has
            /// fewer than four fields.
            /// </summary>
            public bool IsConfirmed => _messagePosFinish != null && _messagePosFinish.GetParam(4) == PosFinishOk;
            public bool IsFinished => _messagePosFinish != null;
            public bool IsSignature
            {
                get
                {
                    var cvmBitmask = GetTLVValueHex("1B08");
                    // Uses the character at index 3 of the decoded bitmask; a shorter value gives
                    // false without calling gm.cBoolNull.
                    return cvmBitmask.Length > 3 && gm.cBoolNull(cvmBitmask[3]);
                }
            }
            public string MID => GetTLVValueHex("1A1F"); // Merchant ID
            /// <summary>
            /// A 6-character value gets dashes after its second and fourth characters; the later
            /// insert runs first so index 2 does not shift. Values of other lengths pass through
            /// unchanged. "20" is prefixed in every case, so a missing tag yields "20".
            /// </summary>
            public string TransactionDate
            {
                get
                {
                    string date = GetTLVValue("9A");
                    if(date.Length == 6)
                    {
                        date = date.Insert(4, "-");
                        date = date.Insert(2, "-");
                    }
                    return $"20{date}";
                }
                
            }
            public string TransactionDenialText => GetTLVValueHex("1A17");
            /// <summary>
            /// Uses the same insert order as TransactionDate, so "abcdef" becomes "ab:cd:ef"; no
            /// prefix is added.
            /// </summary>
            public string TransactionTime
            {
                get
                {
                    string time = GetTLVValue("9F21");
                    if (time.Length == 6)
                    {
                        time = time.Insert(4, ":");
                        time = time.Insert(2, ":");
                    }
                    return time;
                }
            }
            #endregion Properties
        }

        /// <summary>
        /// Drops any previous socket first, then connects over IPv4 TCP with the timeouts applied
        /// and runs the hello exchange; if the hello fails, this throws.
        /// </summary>
        public void Connect()
        {
            Disconnect();

            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            _socket.SendTimeout = SocketTimeout;
            _socket.ReceiveTimeout = SocketTimeout;
            _socket.Connect(_ip, _port);

            if (!SendHello())
            {
                throw new Exception("Błąd podczas połączenia z terminalem płatniczym");
            }
        }

        /// <summary>
        /// Does nothing when no socket exists. Otherwise it shuts the connection down if it is
        /// still connected, closes the socket and clears the field, so both Connect and Dispose can
        /// call it.
        /// </summary>
        public void Disconnect()
        {
            if (_socket != null)
            {
                if (_socket.Connected)
                {
                    _socket.Disconnect(false);
                }
                _socket.Close();
                _socket = null;
            }
        }

        /// <summary>
        /// Examines only the single batch from one ReceiveMessages call. It returns the first
        /// message with the given id and discards the rest of the batch, or returns null when none
        /// match.
        /// </summary>
        public VerifoneMessage ReceiveMessage(string messageId)
        {
            List<VerifoneMessage> messages = ReceiveMessages();
            foreach (VerifoneMessage message in messages)
            {
                if (message.MessageId == messageId)
                    return message;
            }
            return null;
        }

        /// <summary>
        /// Makes one Receive call into a large buffer and splits the bytes into frames, each a
        /// 2-byte big-endian length followed by that many bytes. Zero-length frames are skipped,
        /// and decoding stops at the first frame that does not fit in the received bytes. Example:
        /// the 7 bytes 0x00 0x05 "|A|B|" give len 5; bytes 2 to 5 decode as "|A|B", which yields
        /// the fields ["A","B"]; pos then becomes 7 and the loop ends.
        /// </summary>
        public List<VerifoneMessage> ReceiveMessages()
        {
            var retVal = new List<VerifoneMessage>();
            byte[] bytes = new byte[16777215];

            // Zwraca ilość odebranych bajtów. W przypadku timeoutu zwraca wyjątek
            int bytesRecv;
            bytesRecv = _socket.Receive(bytes);

            int pos = 0;
            // At least three bytes must remain: the two length bytes and at least one more.
            while (pos + 2 < bytesRecv)
            {
                // Swapping the two bytes makes bytes[pos] the high byte when BitConverter reads
                // little-endian.
                ushort len = BitConverter.ToUInt16(new byte[] { bytes[pos + 1], bytes[pos] }, 0);
                // The last byte read is at pos+len, because the closing '|' is skipped, so a frame
                // passes once that byte lies inside the received data.
                if (pos + len + 1 > bytesRecv)
                {
                    break;
                }
                if (len > 0)
                {
                    // Skips the prefix and the closing '|', so the decoded text is "|p0|...|pN".
                    var message = new VerifoneMessage(bytes, pos + 2, len - 1);
                    retVal.Add(message);

                    if (Log != null)
                    {
                        Log.WriteLog(string.Format("Terminal RECV: |{0}|", string.Join((Separator).ToString(), message.MessageParams.ToArray())));
                    }
                }
                pos = pos + 2 + len;
            }
            return retVal;
        }

        /// <summary>
        /// Logs the fields, then sends the framed bytes in a single Send call; returns false when
        /// fewer bytes were sent than GetBytes built.
        /// </summary>
        public bool SendMessage(VerifoneMessage pMessage)
        {
            if (Log != null)
            {
                Log.WriteLog(string.Format("Terminal SEND: |{0}|", string.Join((Separator).ToString(), pMessage.MessageParams.ToArray())));
            }

            var bytes = pMessage.GetBytes();
            int bytesSent = _socket.Send(bytes);
            return (bytes.Length == bytesSent);
        }
    }
}
