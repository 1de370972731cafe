/*
 * Implements a TCP client session on top of WiseTcpSession that connects in the background, sends
 * correlated requests and one-way posts, and routes incoming frames to registered callbacks. A
 * request is sent through RequestQueue.Add, which reserves a free sequence number, stores the
 * request with an optional timeout timer and calls performRequest; OnResponse later finds it by
 * that sequence and delivers success or error. Incoming posts reach OnPost: heartbeats refresh the
 * heartbeat recorder, and every other post goes to the PostChannel registered in PostQueue for its
 * what value, whose bound post decodes the payload as raw bytes, text or a JSON object. Each
 * callback runs on the WPF dispatcher when IsResultInMain is true, its default, and on a pool task
 * otherwise. OnConnected starts the heartbeat timer and recorder; a disconnect, a heartbeat
 * timeout or a failed connect with an error handler set releases them.
 */
using Brireria.Base.Log;
using System;
using System.Collections.Generic;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Brireria.Base.Network.Tcp
{
    public class NetworkSession : WiseTcpSession, INetwork
    {
        /// <summary>
        /// Values of the type byte unpacked from a response's param: OnResponse calls
        /// deliverSuccess for 0 and deliverError for 2, and any other value delivers nothing, so
        /// the caller gets no callback for it.
        /// </summary>
        private const byte TYPE_RESPONSE_OK = 0;
        private const byte TYPE_RESPONSE_ERR = 2;

        /// <summary>
        /// Session identifier passed in at construction; it prefixes the connect, disconnect and
        /// heartbeat log lines and is exposed through Sn.
        /// </summary>
        private readonly String mSn = null;
        private readonly RequestQueue mRequestQueue;
        private readonly PostQueue mPostQueue;

        private Action<NetworkSession> mDidConnected;
        private Action<NetworkSession, DetailDescription> mDidError;
        private Action<NetworkSession> mDidDisconnected;

        /// <summary>
        /// Created on connect by StartHeartBeatRecorder and cleared by tryReleaseResource; OnPost
        /// refreshes it only while it is non-null, so heartbeats that arrive after release are
        /// passed on to PostUpMessageByType.
        /// </summary>
        private HeartBeatRecorder mHeartBeatRecorder;
        /// <summary>
        /// When false, OnConnected does not call StartReceiving, so incoming data is not read until
        /// the owner starts receiving.
        /// </summary>
        private readonly bool mAutoReceivingData;

        public RequestQueue RequestQueue
        {
            get { return mRequestQueue; }
        }
        public PostQueue PostQueue
        {
            get { return mPostQueue; }
        }
        public Action<NetworkSession> DidConnected
        {
            get { return mDidConnected; }
            set
            {
                // The setters take a lock on the session, but the getters and the Invoke calls
                // read the fields without it.
                lock (this)
                {
                    mDidConnected = value;
                }
            }
        }
        public Action<NetworkSession, DetailDescription> DidError
        {
            get { return mDidError; }
            set
            {
                lock (this)
                {
                    mDidError = value;
                }
            }
        }
        public Action<NetworkSession> DidDisconnected
        {
            get { return mDidDisconnected; }
            set
            {
                lock (this)
                {
                    mDidDisconnected = value;
                }
            }
        }

        /// <summary>
        /// Guards performRequest; posts use their own lock, so a request and a post can be sent at
        /// the same time.
        /// </summary>
        private readonly Object mPerformRequestLock = new Object();
        private readonly Object mPostLock = new Object();
        /// <summary>
        /// Fires sendHeartBeatTimerCallback every 5000 ms once connected; it is disposed and set to
        /// null by tryReleaseResource so that the next connect creates a new timer.
        /// </summary>
        private Timer mSendHeartBeatTimer;
        private Object mTag;

        public object Tag
        {
            get
            {
                return mTag;
            }
            set
            {
                mTag = value;
            }
        }

        public NetworkSession(String sn, Action<NetworkSession> didConnected, Action<NetworkSession, DetailDescription> didError, Action<NetworkSession> didDisconnected, bool autoReceivingData, bool isPrivate)
            : base(isPrivate)
        {
            mAutoReceivingData = autoReceivingData;
            mSn = sn;
            mDidConnected = didConnected;
            mDidError = didError;
            mDidDisconnected = didDisconnected;
            // Both queues keep a reference to this session; RequestQueue.Add calls back into
            // performRequest to send.
            mRequestQueue = new RequestQueue(this);
            mPostQueue = new PostQueue(this);
        }
        public string Sn { get { return mSn; } }

        public void AsyncConnnectTo(string hostname, int port)
        {

            // The connect runs on a task the method starts and does not return, so the result
            // reaches callers only through OnConnected and DidConnected on success or DidError on
            // failure. Each exception type is turned into a DetailDescription code instead of
            // being thrown.
            Task<DetailDescription> task = new Task<DetailDescription>(() =>
            {
                DetailDescription detailDescription;
                try
                {

                    ConnectTo(hostname, port);
                    detailDescription = new DetailDescription($"{hostname}:{port} 连接成功", DetailDescription.DD_OK);
                }
                catch (System.Net.Sockets.SocketException ex)
                {
                    detailDescription = new DetailDescription(ex.ToString(), DetailDescription.DD_ESOCKET);
                }
                catch (AlreadyDoneException ex)
                {
                    detailDescription = new DetailDescription(ex.ToString(), DetailDescription.DD_EALREADY_CONNECTED);
                }
                catch (ObjectDisposedException ex)
                {
                    detailDescription = new DetailDescription(ex.ToString(), DetailDescription.DD_ECONNECTION);
                }
                catch (AuthenticationException ex)
                {
                    detailDescription = new DetailDescription(ex.ToString(), DetailDescription.DD_EAUTHENTICATION);
                }
                catch (Exception ex)
                {
                    detailDescription = new DetailDescription(ex.ToString(), DetailDescription.DD_EAUTHENTICATION);
                }
                // The failure is logged whether or not a handler exists; the second block logs
                // again and acts only when DidError is set.
                if (detailDescription.Code != DetailDescription.DD_OK)
                {
                    NLogHelper.LogInfo(LogModuleType.Sys116, $"{hostname}:{port} 连接失败{detailDescription.Code}--1--{detailDescription.Message}");

                }

                if (detailDescription.Code != DetailDescription.DD_OK)
                {
                    if (mDidError != null)
                    {
                        NLogHelper.LogInfo(LogModuleType.Sys116, $"{hostname}:{port} 连接失败{detailDescription.Code}--2--{detailDescription.Message}");

                        // Heartbeat resources are released before the error handler runs, so the
                        // handler sees a session with no heartbeat timer running.
                        tryReleaseResource();
                        mDidError.Invoke(this, detailDescription);
                    }

                }
                return detailDescription;
            });

            task.Start();

        }
        public void performRequest(IRequest jRequest)
        {
            // The lock only covers queuing the task; the actual Request call runs later on a pool
            // thread, so sends from several callers may leave in a different order than
            // performRequest was called.
            lock (mPerformRequestLock)
            {
                Task.Run(() =>
                {
                    if (jRequest != null)
                    {
                        Request req = jRequest.Request;

                        // JointArgument packs action, type and argument into the single int param
                        // field; req.Sequence is the number RequestQueue.Add reserved, and
                        // OnResponse uses it to match the reply.
                        int ret = this.Request(req.Sequence, req.What, req.JointArgument(req.Action, req.Type, req.Arg), req.Data, 0, req.DataLength);

                        if (ret < 0)
                        {
                            NLogHelper.LogInfo(LogModuleType.Sys116, $"perforRequest() failed {ret}");

                        }
                    }
                });
            }
        }


        /// <summary>
        /// Called by the base session for each reply frame, with the sequence of the request that
        /// was sent.
        /// </summary>
        protected override void OnResponse(int sequence, Int16 what, int param, byte[] buffer, int offset, int count)
        {
            // GetRequestBy only looks the request up and does not remove it, so the entry stays in
            // the queue until Cancel runs, for example from its timeout timer.
            IRequest request = mRequestQueue.GetRequestBy(sequence);
            if (request != null)
            {
                // Splits the 32-bit param into type, action and argument; only type decides
                // success or error, and action and argument go into the NetworkResponse.
                byte type = NetworkResponse.ParseType(param);
                byte action = NetworkResponse.ParseAction(param);
                Int16 argument = NetworkResponse.ParseArgument(param);
                var response = new NetworkResponse(what, action, argument, buffer, count);


                if (request.IsResultInMain)
                {

                    // With IsResultInMain the callback is queued on the WPF UI dispatcher, so
                    // handlers may touch UI objects; this needs a running Application.
                    System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        if (type == TYPE_RESPONSE_OK)
                        {
                            request.Request.deliverSuccess(response);
                        }
                        else if (type == TYPE_RESPONSE_ERR)
                        {
                            request.Request.deliverError(response);
                        }

                    });
                }
                else
                {
                    // Otherwise the callback runs on the thread pool, so handlers for different
                    // replies may run at the same time and in any order.
                    Task task = new Task(() =>
                    {
                        if (type == TYPE_RESPONSE_OK)
                        {
                            request.Request.deliverSuccess(response);
                        }
                        else if (type == TYPE_RESPONSE_ERR)
                        {
                            request.Request.deliverError(response);
                        }

                    }, TaskCreationOptions.PreferFairness);
                    task.Start();
                }



            }
            else
            {
                NLogHelper.LogInfo(LogModuleType.Sys116, "could not find on sequence:" + sequence);
            }
        }

        private int count = 0;
        /// <summary>
        /// Called for each one-way frame from the peer; the count parameter here hides the count
        /// field used for timer logging.
        /// </summary>
        protected override void OnPost(int sequence, Int16 what, int param, byte[] buffer, int offset, int count)
        {
            //处理心跳信号
            if (sequence == 0 && what == (Int16)WhatType.HeartBeat && mHeartBeatRecorder != null)
            {
                mHeartBeatRecorder.Refresh();
                return;
            }
            // buffer is passed on without offset, so the payload is read from index 0 of buffer.
            PostUpMessageByType(what, param, buffer, count);
        }
        /// <summary>
        /// 判断上报消息类型
        /// </summary>
        private void PostUpMessageByType(Int16 what, int param, byte[] buffer, int count)
        {

            // Channels are keyed by the post's what value, and a post with no channel created for
            // its what is dropped without logging.
            var post = mPostQueue.GetChannel(what);
            if (post != null)
            {
                byte type = NetworkResponse.ParseType(param);
                byte action = NetworkResponse.ParseAction(param);
                Int16 argument = NetworkResponse.ParseArgument(param);
                // The argument goes to PostedInfo.Arg, and type and action are kept for web-style
                // subscribers.
                var response = new PostedInfo(what, argument, action, type, buffer, count);

                // IsResultInMain on the bound post chooses the thread, the same way as in
                // OnResponse.
                if (post.BindedPost.IsResultInMain)
                {
                    Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        post.BindedPost.BasePost.deliverUpdate(response);
                    });
                }
                else
                {
                    Task task = new Task(() => { post.BindedPost.BasePost.deliverUpdate(response); }, TaskCreationOptions.PreferFairness);
                    task.Start();
                }
            }
        }



        /// <summary>
        /// Can be called more than once: each resource is disposed only if present and then set to
        /// null, so a later StartHeartBeatRecorder starts from scratch.
        /// </summary>
        public void tryReleaseResource()
        {
            if (mSendHeartBeatTimer != null)
            {
                mSendHeartBeatTimer.Dispose();
                mSendHeartBeatTimer = null;
            }

            if (mHeartBeatRecorder != null)
            {
                mHeartBeatRecorder.Cancel();
                mHeartBeatRecorder = null;
            }
        }

        /// <summary>
        /// Passed to HeartBeatRecorder as its timeout action; it stops heartbeats before closing so
        /// the send timer does not keep posting on a closed socket.
        /// </summary>
        private void onHeartBeatTimeout()
        {
            //当前连接的心跳回复超时，则断开交给主动连接者处理
            tryReleaseResource();
            Close();
            NLogHelper.LogInfo(LogModuleType.Sys116, mSn + " : NetworkSession exception heart beat timout, so closed.");
        }

        /// <summary>
        /// Sequence 0 with what HeartBeat and no payload; OnPost treats an incoming frame of this
        /// shape as a heartbeat instead of a normal post.
        /// </summary>
        private int sendHeatBeatPacket()
        {
            //空包
            return Post(0, (Int16)WhatType.HeartBeat, 0);
        }

        private void sendHeartBeatTimerCallback(Object obj)
        {
            // The send result is ignored, so a failed heartbeat send shows up only through the
            // recorder timing out.
            sendHeatBeatPacket();
        }

        /// <summary>
        /// Creates each object only if it is missing, so calling this again while connected does
        /// not start a second timer or recorder.
        /// </summary>
        private void StartHeartBeatRecorder()
        {
            if (mHeartBeatRecorder == null)
            {
                mHeartBeatRecorder = new HeartBeatRecorder(onHeartBeatTimeout);
                mHeartBeatRecorder.Start();
            }
            if (mSendHeartBeatTimer == null)
            {
                // Counts timers created over this session's lifetime for the log line; after two
                // connects with a release between them it logs 2.
                count++;
                NLogHelper.LogInfo(LogModuleType.Sys116, $"Timer创建了{count}个");
                mSendHeartBeatTimer = new Timer(sendHeartBeatTimerCallback, null, 5000, 5000);
            }
        }
        /// <summary>
        /// Heartbeats start before receiving and before DidConnected, so they are already running
        /// when the handler is called.
        /// </summary>
        protected override void OnConnected()
        {
            
            NLogHelper.LogInfo(LogModuleType.Sys116, mSn+" OnConnected");
            StartHeartBeatRecorder();
            if (mAutoReceivingData)
            {
                StartReceiving();
            }
            if (mDidConnected != null)
            {
                NLogHelper.LogInfo(LogModuleType.Sys116, mSn + " mDidConnected");
                mDidConnected.Invoke(this);
            }
        }
        protected override void OnDisconnected()
        {
            // Resources are released before DidDisconnected runs, so the handler may reconnect and
            // get a fresh timer and recorder from OnConnected.
            tryReleaseResource();
            if (mDidDisconnected != null)
            {
                mDidDisconnected.Invoke(this);
                NLogHelper.LogInfo(LogModuleType.Sys116, mSn + " mDidDisconnected");

            }


        }

        /// <summary>
        /// Unlike performRequest, this sends on the calling thread while holding mPostLock, so
        /// concurrent posts are serialized and each one has left before the next starts.
        /// </summary>
        public void performPost(IPost jPost)
        {
            lock (mPostLock)
            {
                if (jPost != null)
                {


                    // The post's Id is sent as the sequence and its Arg as the param field
                    // unchanged; Type and Action are not added to param here.
                    int ret = this.Post(jPost.BasePost.Id, jPost.BasePost.What, jPost.BasePost.Arg, jPost.BasePost.Data, 0, jPost.BasePost.DataLength);

                    if (ret < 0)
                    {
                        NLogHelper.LogInfo(LogModuleType.Sys116, $"performPost failed ret = " + ret);
                    }

                }
            }
        }


    }

    /// <summary>
    /// Payload handed to post subscribers: the what value, an argument, optional action and type
    /// bytes, and the received buffer with its used length.
    /// </summary>
    public class PostedInfo
    {
        public readonly short What;
        public readonly int Arg;
        public readonly byte Action;
        public readonly byte Type;
        public readonly byte[] Data;
        public readonly int DataLength;



        /// <summary>
        /// Leaves Action and Type at 0.
        /// </summary>
        public PostedInfo(short what, int arg, byte[] buffer, int dataLength)
        {
            What = what;
            Arg = arg;
            Data = buffer;
            DataLength = dataLength;
        }



        internal PostedInfo(short what, int arg, byte action, byte type, byte[] buffer, int dataLength)
        {
            What = what;
            Arg = arg;
            Action = action;
            Type = type;
            Data = buffer;
            DataLength = dataLength;
        }

        /// <summary>
        /// Leaves Arg at 0.
        /// </summary>
        public PostedInfo(short what, byte action, byte type, byte[] buffer, int dataLength)
        {
            What = what;
            Action = action;
            Type = type;
            Data = buffer;
            DataLength = dataLength;
        }
    }

    /// <summary>
    /// Holds an outgoing post's header and payload and the callback for incoming posts on its
    /// channel; StringPost and ObjectPost wrap one and plug their decoder in as the callback.
    /// </summary>
    public class BasePost : IPost
    {
        private int mId;
        private short mWhat;
        private int mArg;

        private byte mType;
        private byte mAction;
        public readonly byte[] Data;
        public readonly int DataLength;

        public int Id
        {
            get
            {
                return mId;
            }
            set
            {
                mId = value;
            }
        }
        public Int16 What
        {
            get
            {
                return mWhat;
            }
            set
            {
                mWhat = value;
            }
        }
        public Int32 Arg
        {
            get
            {
                return mArg;
            }
            set
            {
                mArg = value;
            }
        }

        public byte Type
        {
            get
            {
                return mType;
            }
            set
            {
                mType = value;
            }
        }

        public byte Action
        {
            get
            {
                return mAction;
            }
            set
            {
                mAction = value;
            }
        }

        /// <summary>
        /// Filled only by the addressed constructor; performPost does not send either address.
        /// </summary>
        public int destAddress;
        public int srcAddress;

        public bool IsResultInMain { get => mResultInMain; set => mResultInMain = value; }

        private readonly Action<PostedInfo> mOnUpdate;

        /// <summary>
        /// Constructor for a plain post: Type, Action and both addresses stay 0.
        /// </summary>
        public BasePost(int channel, Int16 what, int arg, byte[] data, int dataLength, Action<PostedInfo> onUpdate)
        {
            mId = channel;
            mWhat = what;
            mArg = arg;
            Data = data;
            DataLength = dataLength;
            mOnUpdate = onUpdate;
        }
        public BasePost(int destAddress, int srcAddress, int channel, Int16 what, byte type, byte action, byte[] data, int dataLength, Action<PostedInfo> onUpdate)
        {

            this.destAddress = destAddress;
            this.srcAddress = srcAddress;
            mId = channel;
            mWhat = what;
            mType = type;
            mAction = action;
            Data = data;
            DataLength = dataLength;
            mOnUpdate = onUpdate;
        }
        /// <summary>
        /// Receive-only form: id, what and arg are 0 and there is no payload, so it serves as a
        /// subscriber bound to a channel.
        /// </summary>
        public BasePost(Action<PostedInfo> onUpdate) : this(0, 0, 0, null, 0, onUpdate)
        {
        }
        private bool mResultInMain = true;

        /// <summary>
        /// Does nothing when no callback was given.
        /// </summary>
        public void deliverUpdate(PostedInfo response)
        {
            if (mOnUpdate != null)
            {
                mOnUpdate.Invoke(response);
            }
        }

        BasePost IPost.BasePost => this;
    }


    /// <summary>
    /// Post whose payload is text: outgoing text is turned into bytes at construction, and incoming
    /// bytes are read as UTF-8 and passed to whichever callback the constructor set.
    /// </summary>
    public class StringPost : IPost
    {
        private readonly BasePost mBasePost;
        private readonly Action<Int16, Int32, string> mUpdateAction;//与Post Action 区分
        private readonly Action<Int16, Byte, Byte, string> mWebUpdateAction;

        /// <summary>
        /// Receive-only form: updates arrive as (what, arg, text).
        /// </summary>
        public StringPost(Action<Int16, Int32, string> onUpdate)
        {
            mBasePost = new BasePost(OnUpdate);
            mUpdateAction = onUpdate;
        }

        /// <summary>
        /// dataLength is not used; the payload length comes from the encoded bytes.
        /// </summary>
        public StringPost(int destAddress, int srcAddress, int channel, Int16 what, byte type, byte action, string text, int dataLength, Action<Int16, Byte, Byte, string> onUpdate, string key = "utf8")
        {
            var textBytes = Encoding.Default.GetBytes(text);


            mBasePost = new BasePost(destAddress, srcAddress, channel, what, type, action, textBytes, textBytes.Length, OnUpdate);
            mWebUpdateAction = onUpdate;
        }

        public StringPost(int destAddress, int srcAddress, int channel, Int16 what, byte type, byte action, string text, int dataLength, Action<Int16, byte, byte, string> onUpdate)
        {
            var textBytes = Encoding.Default.GetBytes(text);

            mBasePost = new BasePost(destAddress, srcAddress, channel, what, type, action, textBytes, textBytes.Length, OnUpdate);
            mWebUpdateAction = onUpdate;
        }

        /// <summary>
        /// Registered as the inner BasePost's callback; a null Data gives a null text.
        /// </summary>
        private void OnUpdate(PostedInfo info)
        {
            String text = null;
            if (info.Data != null)
            {
                text = Encoding.UTF8.GetString(info.Data, 0, info.DataLength);
            }
            // Only one of the two callbacks is set by each constructor, so only that one fires.
            mUpdateAction?.Invoke(info.What, info.Arg, text);
            mWebUpdateAction?.Invoke(info.What, info.Type, info.Action, text);
        }

        #region Interface

        public BasePost BasePost
        {
            get
            {
                return mBasePost;
            }
        }

        public bool IsResultInMain { get => mBasePost.IsResultInMain; set => mBasePost.IsResultInMain = value; }

        #endregion
    }

    /// <summary>
    /// Post whose payload is an object of type T carried as JSON text on top of a StringPost;
    /// incoming text is deserialized to T before the callback runs.
    /// </summary>
    public class ObjectPost<T> : IPost
    {
        private readonly StringPost mStringPost;
        private readonly Action<Int16, Int32, T> mUpdateAction;
        private readonly Action<Int16, byte, byte, T> mWebUpdateAction;


        /// <summary>
        /// Receive-only form: each update is deserialized and passed on as (what, arg, T).
        /// </summary>
        public ObjectPost(Action<Int16, Int32, T> onUpdateAction)
        {
            mStringPost = new StringPost(OnUpdate);
            mUpdateAction = onUpdateAction;
        }
        public ObjectPost(int channel, Int16 what, byte type, byte action, T t, Action<Int16, Byte, Byte, T> onUpdateAction)
        {
            // Outgoing object posts are always addressed with WEB_NETWORK as destination and
            // MAIN_BROADCAST as source.
            int destAddress = (int)IPCSetAddress.WEB_NETWORK;
            int srcAddress = (int)IPCSetAddress.MAIN_BROADCAST;
            string temp = Newtonsoft.Json.JsonConvert.SerializeObject(t);
            mStringPost = new StringPost(destAddress, srcAddress, channel, what, type, action, temp, temp.Length, OnWebUpdate);
            mWebUpdateAction = onUpdateAction;
        }

        public ObjectPost(int channel, Int16 what, byte type, byte action, T t, Action<Int16, Byte, Byte, T> onUpdateAction, string key = "utf8")
        {
            int destAddress = (int)IPCSetAddress.WEB_NETWORK;
            int srcAddress = (int)IPCSetAddress.MAIN_BROADCAST;
            // The post is built only when key is "utf8".
            if (key == "utf8")
            {
                string temp = Newtonsoft.Json.JsonConvert.SerializeObject(t);
                mStringPost = new StringPost(destAddress, srcAddress, channel, what, type, action, temp, temp.Length, OnWebUpdate, key);
            }
            mWebUpdateAction = onUpdateAction;
        }


        private void OnWebUpdate(short what, byte type, byte action, string text)
        {
            if (mWebUpdateAction != null)
            {
                // Empty or null text yields default(T) without deserializing.
                T t = default(T);
                if (!string.IsNullOrEmpty(text))
                {
                    t = Utils.Helper.XBitConverter.DataContractJsonDeserialize<T>(text);
                }
                mWebUpdateAction.Invoke(what, type, action, t);
            }
        }


        #region Interface

        public BasePost BasePost
        {
            get
            {
                return mStringPost.BasePost;
            }
        }

        public bool IsResultInMain { get => mStringPost.IsResultInMain; set => mStringPost.IsResultInMain = value; }

        private void OnUpdate(Int16 what, int arg, String text)
        {
            if (mUpdateAction != null)
            {
                T t = default(T);
                if (!String.IsNullOrEmpty(text))
                {
                    t = Utils.Helper.XBitConverter.DataContractJsonDeserialize<T>(text);
                }
                mUpdateAction.Invoke(what, arg, t);
            }
        }
        #endregion
    }

    /// <summary>
    /// Binds one what value to the post that receives frames with that what; PostQueue creates and
    /// stores these.
    /// </summary>
    public class PostChannel
    {
        public Int16 _what;//用于通道的唯一标识，不可修改

        public Int16 What { get { return _what; } }

        private IPost mBindedPost;

        public IPost BindedPost { get { return mBindedPost; } }
        private readonly PostQueue mPostQueue;

        private object mTag;

        public PostChannel(Int16 what, PostQueue queue)
        {
            _what = what;
            mPostQueue = queue;
        }

        /// <summary>
        /// A null post is ignored, so Bind cannot clear a binding; a new post replaces the previous
        /// one.
        /// </summary>
        public void Bind(IPost post)
        {
            if (post != null)
            {
                mBindedPost = post;
            }
        }


        public object Tag
        {
            get
            {
                return mTag;
            }
            set
            {
                mTag = value;
            }
        }
    }

    /// <summary>
    /// Registry of post channels keyed by what value, with every access under a lock on the queue.
    /// </summary>
    public class PostQueue
    {
        private IDictionary<int, PostChannel> mPostDictionary;


        public PostQueue(INetwork network)
        {
            mPostDictionary = new Dictionary<int, PostChannel>();
        }

        /// <summary>
        /// The argument is the what value used as key, as PostUpMessageByType passes it; returns
        /// null when no channel exists.
        /// </summary>
        public PostChannel GetChannel(Int32 sequence)
        {
            lock (this)
            {
                PostChannel post;
                if (mPostDictionary.TryGetValue(sequence, out post))
                {
                    return post;
                }
                return null;
            }
        }
        /// <summary>
        /// Creating a channel for a what that already has one returns the existing channel, so two
        /// subscribers asking for the same what share one channel and the later Bind wins.
        /// </summary>
        public PostChannel CreateChannel(Int16 what)
        {
            lock (this)
            {
                if (mPostDictionary.ContainsKey(what))
                {
                    return mPostDictionary[what];
                }
                var channel = new PostChannel(what, this);
                mPostDictionary.Add(what, channel);
                return channel;
            }
        }

        /// <summary>
        /// Returns false for null or for a channel already removed.
        /// </summary>
        public bool DestroyChannel(PostChannel channel)
        {
            lock (this)
            {
                if (channel != null)
                {
                    return mPostDictionary.Remove(channel.What);
                }
                return false;
            }
        }
    }

    /// <summary>
    /// Describes one outgoing request and the callbacks for its reply; RequestQueue sets Sequence
    /// and Queue when it is added.
    /// </summary>
    public class Request : IRequest
    {
        public readonly Int16 What;
        public readonly byte Action;
        public readonly byte Type;
        public readonly Int16 Arg;
        public readonly byte[] Data;
        public readonly int DataLength;
        private readonly RequestResult mOnSuccess;
        private readonly RequestResult mOnError;
        private int _sequence;
        private long _timoutMillisc;
        private RequestQueue _queue;
        public RequestQueue Queue { get { return _queue; } set { _queue = value; } }

        public int Sequence
        {
            get { return _sequence; }
            set { _sequence = value; }
        }

        /// <summary>
        /// Milliseconds read by RequestQueue.Add when it creates the wrapper; 0 or less means no
        /// timeout timer, so the entry stays until Cancel is called.
        /// </summary>
        public long Timeout
        {
            get { return _timoutMillisc; }
            set { _timoutMillisc = value; }
        }

        public int destination;

        public int source;

        //重载

        public Request(Int16 what, byte action, byte type,Int16 arg, byte[] data, int dataLength, RequestResult onSuccess, RequestResult onError)
        {

            // Addressed requests built by the other constructor have Arg 0 and source
            // MAIN_BROADCAST; this one leaves both addresses at 0.
            What = what;
            Action = action;
            Type = type;
            Arg = arg;
            Data = data;
            DataLength = dataLength;
            mOnSuccess = onSuccess;
            mOnError = onError;
        }
        public Request(int destination, Int16 what, byte action, byte type, byte[] data, int dataLength, RequestResult onSuccessResult, RequestResult onErrorResult)
        {
            What = what;
            Action = action;
            Type = type;
            Data = data;
            DataLength = dataLength;
            mOnError = onErrorResult;
            mOnSuccess = onSuccessResult;
            this.destination = destination;
            this.source = (int)IPCSetAddress.MAIN_BROADCAST;

        }
        Request IRequest.Request => this;

        public void deliverSuccess(NetworkResponse response)
        {
            if (mOnSuccess != null)
            {
                mOnSuccess.Invoke(response);
            }
        }

        public void deliverError(NetworkResponse response)
        {
            if (mOnError != null)
            {
                mOnError.Invoke(response);
            }
        }

        /// <summary>
        /// Removes this request from its queue so a late reply is logged as unknown and gets no
        /// callback; does nothing before the request is added.
        /// </summary>
        public void Cancel()
        {
            if (_queue != null)
            {
                _queue.Cancel(_sequence);
            }
        }
        /// <summary>
        /// Packs action into bits 0–7, type into bits 8–15 and arg into bits 16–31. For example
        /// action 0x03, type 0x01 and arg 0x0002 give 0x00020103; an arg of -1 fills the top 16
        /// bits and makes the result negative.
        /// </summary>
        public int JointArgument(byte action, byte type, Int16 arg)
        {
            return ((0x000000FF & action) | ((0x000000FF & type) << 8) | ((0x0000FFFF & arg) << 16));
        }
        private bool _isResultInMain = true;

        public bool IsResultInMain { get => _isResultInMain; set => _isResultInMain = value; }
    }

    /// <summary>
    /// Thrown when no free request sequence is found; RequestQueue.Add catches it and returns null.
    /// </summary>
    public class NoSequenceException : Exception
    {
        public NoSequenceException(string message) : base(message)
        {

        }
    }

    /// <summary>
    /// Hands out request sequence numbers that are not currently keys in the shared dictionary.
    /// </summary>
    public class AtomicInteger<T>
    {
        private IDictionary<int, T> _snRequestDictionary;
        private int _sequence;
        public AtomicInteger(IDictionary<int, T> dictionary)
        {
            _snRequestDictionary = dictionary;
        }
        /// <summary>
        /// Upper bound on how many candidates one lookup tries before giving up.
        /// </summary>
        const int MAX_FOLLOWING_COUNT = 1000 * 1000;
        /// <summary>
        /// Pre-increments the counter and returns the first value not in use, so the first number
        /// handed out is 1. For example, with the counter at 4 and keys 5 and 6 in use, it returns
        /// 7 after three tries.
        /// </summary>
        private int FindSequence()
        {
            int count = 0;
            do
            {
                count++;
                ++_sequence;
                if (_snRequestDictionary.ContainsKey(_sequence) == false)
                {
                    return _sequence;
                }
            } while (count < MAX_FOLLOWING_COUNT);
            throw new NoSequenceException("dd");
        }

        public int Sequence
        {
            get
            {
                // Lock on this allocator; RequestQueue.Add also holds the queue lock while calling
                // it, which keeps the ContainsKey check and the following Add consistent.
                lock (this)
                {
                    return FindSequence();
                }
            }
        }
    }
    /// <summary>
    /// Tracks requests that have been sent and are waiting for replies, keyed by sequence, and
    /// sends each request through the network it was given.
    /// </summary>
    public class RequestQueue
    {
        public const String TAG = "RequestQueue";
        private AtomicInteger<RequestWrapper> _atomicInteger;

        private IDictionary<int, RequestWrapper> _snRequestDictionary;

        private INetwork _network;

        /// <summary>
        /// Holds a request together with its timeout timer.
        /// </summary>
        public class RequestWrapper
        {
            private Timer _timer;
            private IRequest _request;
            private long _timeoutMillisc;
            public IRequest Request { get { return _request; } set { } }
            public RequestWrapper(IRequest request, long timeout)
            {
                _request = request;
                _timeoutMillisc = timeout;
                // The period is 0, so the timer fires once, after timeout milliseconds, and then
                // cancels the request.
                if (timeout > 0)
                    _timer = new Timer(timerCallback, null, timeout, 0);//如果传入的是0，表示一次性的操作
            }

            /// <summary>
            /// Cancel removes the entry and disposes this timer through Dispose; the second Dispose
            /// call here is then a no-op.
            /// </summary>
            private void timerCallback(object obj)
            {
                _request.Cancel();
                _timer.Dispose();
            }
            public void Dispose()
            {
                if (_timer != null)
                    _timer.Dispose();
            }
        }


        public RequestQueue(INetwork network)
        {
            _snRequestDictionary = new Dictionary<int, RequestWrapper>();
            _atomicInteger = new AtomicInteger<RequestWrapper>(_snRequestDictionary);
            _network = network;
        }

        /// <summary>
        /// Reserves the sequence, stores the wrapper and sets Sequence and Queue before sending, so
        /// a reply can always find its request. Returns the same request, or null when no sequence
        /// is free.
        /// </summary>
        public IRequest Add(IRequest request)
        {
            try
            {
                lock (this)
                {
                    int sn = getSequenceAndIncrement();
                    _snRequestDictionary.Add(sn, new RequestWrapper(request, request.Timeout));
                    request.Sequence = sn;
                    request.Request.Queue = this;
                    _network.performRequest(request);


                    return request;
                }
            }
            catch (NoSequenceException) { }
            return null;
        }

        /// <summary>
        /// Disposes the timer if present; removing a sequence that is not stored does nothing.
        /// </summary>
        internal void Cancel(int sn)
        {
            lock (this)
            {
                if (_snRequestDictionary.TryGetValue(sn, out RequestWrapper wrapper))
                {
                    wrapper.Dispose();
                }
                _snRequestDictionary.Remove(sn);
            }
        }

        /// <summary>
        /// Returns null for unknown sequences, including ones already cancelled or timed out.
        /// </summary>
        public IRequest GetRequestBy(int sequence)
        {
            lock (this)
            {

                RequestWrapper wrapper;

                if (_snRequestDictionary.TryGetValue(sequence, out wrapper))
                {
                    return wrapper.Request;
                }
                return null;
            }

        }
        private int getSequenceAndIncrement()
        {
            return _atomicInteger.Sequence;
        }

    }

    /// <summary>
    /// Host, port and an optional caller object for one connection.
    /// </summary>
    public class ConnectionInfo
    {
        public string IpAddress;
        public int Port;
        public object Tag;

        public ConnectionInfo(string ip, int port, object tag = null)
        {
            Port = port;
            IpAddress = ip;
            Tag = tag;
        }


    }


    /// <summary>
    /// Pairs a session with the connection details it was opened with.
    /// </summary>
    public class SessionWrapper
    {
        public NetworkSession Session;
        public ConnectionInfo ConnectionInfo;

        public SessionWrapper(NetworkSession session, ConnectionInfo info)
        {
            Session = session;
            ConnectionInfo = info;
        }
    }
    /// <summary>
    /// Pairs a session identifier with connection details; visible only inside this assembly.
    /// </summary>
    class ConnectionWrapper
    {
        public string Sn;
        public ConnectionInfo ConnectionInfo;

        public ConnectionWrapper(string sn, ConnectionInfo info)
        {
            Sn = sn;
            ConnectionInfo = info;
        }
    }
}
