/*
 * Routes incoming device messages to handlers registered per topic, device serial number and tag.
 * RegisterHandler stores a wrapper that drops empty payloads and hands the call to the UI
 * dispatcher. DispatchMessage finds every key that matches a topic and serial number and invokes
 * their wrappers. UnregisterHandler removes one key or a group of keys, depending on which
 * arguments are null.
 */
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Device.WebSocketChannel.Model;
using System.Collections.Concurrent;
using System.Windows.Threading;

namespace Brireria.Core.Device.WebSocketChannel;

/// <summary>
/// 消息路由管理器
/// </summary>
public class WebSocketMessageRouter {
    private readonly ConcurrentDictionary<RegisterKey, MessageHandler> _handlers;

    /// <summary>
    /// 构造方法
    /// </summary>
    public WebSocketMessageRouter() {
        _handlers = new ConcurrentDictionary<RegisterKey, MessageHandler>();
    }

    /// <summary>
    /// 获取当前topic列表
    /// </summary>
    public List<string> GetTopics() {
        // Topics repeat across serial numbers and tags, so Distinct collapses them.
        return _handlers.Keys.Select(k => k.Topic.ToString()).Distinct().ToList();
    }

    /// <summary>
    /// 获取当前sn的topic列表
    /// </summary>
    public List<string> GetTopicsBySn(string sn) {
        return _handlers.Keys.Where(x => x.SN == sn).Select(k => k.Topic.ToString()).Distinct().ToList();
    }

    /// <summary>
    /// 消息触发
    /// </summary>
    /// <param name="messageTopic">topic</param>
    /// <param name="handler">触发回调</param>
    public void RegisterHandler(MessageTopic messageTopic, string sn, MessageHandler handler, string tag = "") {
        // The key uses the enum's text, so DispatchMessage only matches when its topic string
        // equals that text.
        var key = new RegisterKey(messageTopic.ToString(), sn, tag);
        _handlers.TryAdd(key, handler);
        // The indexer overwrites whatever TryAdd stored, so the entry always ends up as the
        // wrapper, and registering the same topic, serial number and tag again replaces the
        // earlier handler.
        _handlers[key] = new MessageHandler((topic, snInner, data) => {
            // An empty payload is logged and never reaches the handler.
            if (data.Length == 0) {
                NLogHelper.LogError("Empty message payload");
                return;
            }
            TaskAsyncHelper.ToUiDispatcher(delegate {
                handler(topic, snInner, data);
            }, false, DispatcherPriority.Normal);
        });
    }

    /// <summary>
    /// 取消注册
    /// </summary>
    public void UnregisterHandler(MessageTopic messageTopic, string sn, string tag = "") {
        //清除当前topic的所有处理回调
        if (sn == null && tag == null) {
            // Null arguments widen the match even though the parameters are not nullable. The
            // default tag is empty text, not null, so UnregisterHandler(topic, sn) removes only
            // the key with an empty tag.
            _handlers.Where(k => k.Key.Topic == messageTopic.ToString()).ToList().ForEach(k => {
                _handlers.TryRemove(k.Key, out _);
            });
            return;
        }

        //清除当前topic 特定名称标记 的所有sn处理回调
        if (sn == null) {
            _handlers.Where(k => k.Key.Topic == messageTopic.ToString() && k.Key.Tag == tag).ToList().ForEach(k => {
                _handlers.TryRemove(k.Key, out _);
            });
            return;
        }

        //清除当前topic 当前sn下的所有处理回调
        if (tag == null) {
            _handlers.Where(k => k.Key.Topic == messageTopic.ToString() && k.Key.SN == sn).ToList().ForEach(k => {
                _handlers.TryRemove(k.Key, out _);
            });
            return;
        }

        //精准清除
        var key = new RegisterKey(messageTopic.ToString(), sn, tag);
        _handlers.Remove(key, out _);
    }

    /// <summary>
    /// 消息分发
    /// </summary>
    /// <param name="topic">主题</param>
    /// <param name="data">消息数据</param>
    public void DispatchMessage(string sn, string topic, ReadOnlyMemory<byte> data) {
        // Matching keys are copied to a list first, so handlers added or removed during dispatch
        // do not disturb the loop.
        var keys = _handlers.Keys.Where(k => k.Topic == topic && k.SN == sn).ToList();
        if (keys.Count == 0) {
            NLogHelper.LogDebug($"{sn}未注册的消息类型: {topic}");
            return;
        }

        foreach (var key in keys) {
            // A key removed after the snapshot was taken is skipped.
            if (_handlers.TryGetValue(key, out var handler)) {
                handler.Invoke(topic, sn, data);
            }
        }

    }

    public delegate void MessageHandler(string topic, string sn, ReadOnlyMemory<byte> data);
}
