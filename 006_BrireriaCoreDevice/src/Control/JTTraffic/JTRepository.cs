/*
 * Sends request messages to a device and turns its replies into typed results that are handed to
 * caller callbacks. Each public method builds a JTData whose TrafficData starts with a one-byte
 * message id followed by its payload, then passes it to the inherited GetJTData or GetJTudpData
 * together with a lambda. The lambda accepts the reply only when it exists, passes SuccessData and
 * carries the expected id (and for setters a status byte of 1); it then parses the bytes after the
 * id. Failures reach the caller either as an ERROR_REQUEST result or through SetResultInvoke with
 * null or false. SetProgramContent chains three requests, each sent only after the previous reply
 * confirms.
 */
using Newtonsoft.Json;
using Brireria.Base.Log;
using brireria.Core.Device.Model.Device;
using Brireria.Core.Device.Model.JTTraffic;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using System.Net;
using System.Text;

namespace Brireria.Core.Device.Control.JTTraffic
{
    /// <summary>
    /// 设备交通通信存储仓库实现类
    /// 负责实现与交通指令相关的具体数据操作逻辑
    /// </summary>
    public class JTRepository : JtBaseRepository, IJTRepository
    {
        /// <summary>
        /// 回复消息体起始位置：TrafficData 的首字节即消息ID
        /// </summary>
        private const int Index_Start_Content = 0;

        #region Constructor

        /// <summary>
        /// Hands the device model to the base class, which keeps it as DeviceModel;
        /// GetPartialUpdateContent reads it back to address the download.
        /// </summary>
        public JTRepository(DeviceModel deviceModel) : base(deviceModel)
        {
        }

        #endregion

        /// <summary>
        /// 获取文件名列表
        /// </summary>
        public void GetFileNameList(JtFileType jtFileNameType, Action<ResultData<JtFileInfo>>? onResult)
        {
            // Uses the InstructionCode-based constructor with a null middle argument and a
            // one-byte payload holding the file type's numeric value; the cast keeps only the low
            // 8 bits of that value.
            JTData sendData = new JTData(InstructionCode.GetFileNameList, null, new byte[] { (byte)jtFileNameType });
            base.GetJTData(sendData, result =>
            {
                JTData? DeviceRunData = result.Data;
                // The reply is read only when it exists, SuccessData accepts it and its first byte
                // is 185; the null-forgiving TrafficData access relies on those earlier checks
                // having passed.
                if (DeviceRunData is not null && SuccessData(result, DeviceRunData) && DeviceRunData.TrafficData![Index_Start_Content] == 185)
                {
                    try
                    {
                        // Drops the id byte; the remaining bytes are decoded as UTF-8 JSON for a
                        // string array. For example, 185 followed by the text ["a","b"] yields
                        // FileNames { "a", "b" }, and the JSON literal null yields an empty array
                        // instead of null.
                        byte[] buffer = new byte[DeviceRunData.TrafficData.Length - 1];
                        Array.Copy(DeviceRunData.TrafficData, 1, buffer, 0, buffer.Length);
                        JtFileInfo infoMod = new JtFileInfo
                        {
                            FileNames = JsonConvert.DeserializeObject<string[]>(System.Text.Encoding.UTF8.GetString(buffer)) ?? Array.Empty<string>(),
                            IsSuccess = true
                        };

                        SetResultInvoke<JtFileInfo>(result, onResult, infoMod);
                    }
                    catch
                    {
                        SetResultInvoke<JtFileInfo>(result, onResult, null);
                    }

                }
                else
                {
                    SetResultInvoke<JtFileInfo>(result, onResult, null);
                }
            });
        }

        /// <summary>
        /// 获取局部更新内容
        /// </summary>
        public void GetPartialUpdateContent(int index, Action<byte[]?> action)
        {
            // Appends the index as decimal text to DOWNLOAD_URL (index 3 gives DOWNLOAD_URL
            // followed by "3") and passes the downloaded bytes, or null, straight to the action
            // without checking a reply id.
            GatewayProtocol.Instance.DownloadBytesAsync(DeviceModel, $"{DOWNLOAD_URL}{index}", action);

        }

        /// <summary>
        /// 移除局部更新
        /// </summary>
        public void RemovePartialUpdate(int index, Action<ResultData<bool>>? onResult)
        {
            // Delegates to the inherited PartialUpdate with the Remove operation and no payload,
            // so only the index identifies what is removed.
            PartialUpdate(index, PartialUpdateOperationType.Remove, onResult);
        }

        /// <summary>
        /// 发送局部更新
        /// </summary>
        public void SendPartialUpdate(int index, byte[]? palyData, Action<ResultData<bool>>? onResult)
        {
            // Same path as RemovePartialUpdate, but with the Send operation and the payload bytes
            // passed through unchanged, including null.
            PartialUpdate(index, PartialUpdateOperationType.Send, onResult, palyData);
        }


        /// <summary>
        /// Sends the single byte 230 and expects a reply that starts with the same id; the rest of
        /// the reply is parsed by TextBoxInfo.ByteArrayToObject. The result is built here rather
        /// than through SetResultInvoke, copying Code, Sn and OriginalMessage from the transport
        /// result.
        /// </summary>
        public void GetTextBoxInfo(Action<ResultData<TextBoxInfo?>>? onResult)
        {
            JTData sendData = new JTData
            {
                TrafficData = new byte[] { 230 }
            };

            GetJTData(sendData, result =>
            {
                JTData? deviceRunData = result.Data;
                if (deviceRunData is not null && SuccessData(result, deviceRunData) && deviceRunData.TrafficData![0] == 230)
                {
                    NLogHelper.LogDebug("Get TextBoxInfo Success：" + BitConverter.ToString(result.Data.TrafficData));
                    // The ResultData starts with null Data, which is filled in only after the id
                    // byte has been stripped from the reply.
                    ResultData<TextBoxInfo?> dataInfo = new ResultData<TextBoxInfo?>(result.Code, null, null, null, null)
                    {
                        Sn = result.Sn,
                        OriginalMessage = result.OriginalMessage
                    };
                    // Copies everything after the id byte, so a reply of 230 followed by three
                    // bytes gives a three-byte buffer to the parser.
                    byte[] buffer = new byte[deviceRunData.TrafficData.Length - 1];
                    Array.Copy(deviceRunData.TrafficData, 1, buffer, 0, buffer.Length);
                    dataInfo.Data = TextBoxInfo.ByteArrayToObject(buffer);
                    onResult?.Invoke(dataInfo);
                }
                else
                {
                    NLogHelper.LogDebug("Get TextBoxInfo Error：" + result.Message);
                    // Any failed condition is reported as ERROR_REQUEST whatever result.Code held;
                    // Sn and OriginalMessage are still copied so the caller can match the reply to
                    // its request.
                    ResultData<TextBoxInfo?> dataInfo = new ResultData<TextBoxInfo?>(ResultDataCode.ERROR_REQUEST, null, null, null, null)
                    {
                        Sn = result.Sn,
                        OriginalMessage = result.OriginalMessage,
                        Data = null
                    };
                    onResult?.Invoke(dataInfo);
                }
            });
        }

        /// <summary>
        /// Sends four bytes: id 229 followed by one flag byte each for anti-aliasing, text
        /// adaptation and streaming playback. textBoxInfo must not be null, because its properties
        /// are read before anything is sent. The comparison with false makes only false encode as
        /// 0; true, and null if a property is nullable, encode as 1.
        /// </summary>
        public void SetTextBoxInfo(TextBoxInfo? textBoxInfo, Action<ResultData<TextBoxInfo?>>? onResult)
        {
            JTData sendData = new JTData
            {
                TrafficData = new byte[4]
            };
            sendData.TrafficData![0] = 229;
            // 是否开启字幕防锯齿
            sendData.TrafficData![1] = (byte)(textBoxInfo!.IsTextAntiAliasing != false ? 1 : 0);
            // 是否开启文本适配
            sendData.TrafficData![2] = (byte)(textBoxInfo!.IsTextAdaptation != false ? 1 : 0);
            // 是否开启流播发
            sendData.TrafficData![3] = (byte)(textBoxInfo!.IsStreamingPlayback != false ? 1 : 0);
            // Logs the outgoing bytes as hex pairs, for example 229 with flags 1,0,1 logs
            // E5-01-00-01.
            NLogHelper.LogDebug("Set TextBoxInfo" + BitConverter.ToString(sendData.TrafficData));
            GetJTData(sendData, result =>
            {
                JTData? deviceRunData = result.Data;
                // Success requires a reply of exactly two bytes, 229 and then 1; any other second
                // byte, or a longer reply, is treated as a failure.
                if (deviceRunData is not null && SuccessData(result, deviceRunData) && deviceRunData.TrafficData![0] == 229 && deviceRunData.TrafficData!.Length == 2 && deviceRunData.TrafficData[1] == 1)
                {
                    NLogHelper.LogDebug("Set TextBoxInfo Success：" + BitConverter.ToString(result.Data.TrafficData));
                    // A successful set carries no data back to the caller; only Code, Sn and
                    // OriginalMessage are filled in.
                    ResultData<TextBoxInfo?> dataInfo = new ResultData<TextBoxInfo?>(result.Code, null, null, null, null)
                    {
                        Sn = result.Sn,
                        OriginalMessage = result.OriginalMessage
                    };
                    byte[] buffer = new byte[deviceRunData.TrafficData.Length - 1];
                    Array.Copy(deviceRunData.TrafficData, 1, buffer, 0, buffer.Length);
                    onResult?.Invoke(dataInfo);
                }
                else
                {
                    NLogHelper.LogDebug("Set TextBoxInfo Error：" + result.Message);
                    // As with the other setters, every failed condition maps to ERROR_REQUEST with
                    // null data.
                    ResultData<TextBoxInfo?> dataInfo = new ResultData<TextBoxInfo?>(ResultDataCode.ERROR_REQUEST, null, null, null, null)
                    {
                        Sn = result.Sn,
                        OriginalMessage = result.OriginalMessage,
                        Data = null
                    };
                    onResult?.Invoke(dataInfo);
                }
            });
        }

        /// <summary>
        /// Sends the single byte 211 and expects a reply with the same id; the bytes after the id
        /// are parsed by VirtualConnection.ByteArrayToObject.
        /// </summary>
        public void GetVirtualConnection(Action<ResultData<VirtualConnection?>>? onResult)
        {
            JTData sendData = new JTData
            {
                TrafficData = new byte[] { 211 }
            };

            GetJTData(sendData, result =>
            {
                JTData? deviceRunData = result.Data;
                if (deviceRunData is not null && SuccessData(result, deviceRunData) && deviceRunData.TrafficData![0] == 211)
                {
                    NLogHelper.LogDebug("GetVirtualConnection Success：" + BitConverter.ToString(result.Data.TrafficData));
                    ResultData<VirtualConnection?> dataInfo = new ResultData<VirtualConnection?>(result.Code, null, null, null, null)
                    {
                        Sn = result.Sn,
                        OriginalMessage = result.OriginalMessage
                    };
                    // Strips the id byte before parsing, following the same layout as
                    // GetTextBoxInfo.
                    byte[] buffer = new byte[deviceRunData.TrafficData.Length - 1];
                    Array.Copy(deviceRunData.TrafficData, 1, buffer, 0, buffer.Length);
                    dataInfo.Data = VirtualConnection.ByteArrayToObject(buffer);
                    onResult?.Invoke(dataInfo);
                }
                else
                {
                    NLogHelper.LogDebug("GetVirtualConnection Error：" + result.Message);
                    ResultData<VirtualConnection?> dataInfo = new ResultData<VirtualConnection?>(ResultDataCode.ERROR_REQUEST, null, null, null, null)
                    {
                        Sn = result.Sn,
                        OriginalMessage = result.OriginalMessage,
                        Data = null
                    };
                    onResult?.Invoke(dataInfo);
                }
            });
        }

        /// <summary>
        /// Sends five bytes: id 243, an enable flag, the time threshold as two bytes low byte
        /// first, and the program number truncated to one byte. For example, a threshold of 300
        /// (0x012C) is sent as 0x2C then 0x01. virtualConnection must not be null.
        /// </summary>
        public void SetVirtualConnection(VirtualConnection? virtualConnection, Action<ResultData<VirtualConnection?>>? onResult)
        {
            JTData sendData = new JTData
            {
                TrafficData = new byte[5]
            };
            sendData.TrafficData![0] = 243;
            // 是否开启虚拟连接功
            sendData.TrafficData![1] = (byte)(virtualConnection!.IsVirtualConnection != false ? 1 : 0);
            // 接入超时时间阈值
            sendData.TrafficData![2] = (byte)(virtualConnection!.TimeThreshold & 0xFF);
            // The shift and mask keep only bits 8 to 15, so a threshold above 65535 loses its
            // upper bits.
            sendData.TrafficData![3] = (byte)((virtualConnection.TimeThreshold >> 8) & 0xFF);
            //节目编号
            sendData.TrafficData![4] = (byte)virtualConnection!.PlayProgramNumber;
            NLogHelper.LogDebug("Set VirtualConnection" + BitConverter.ToString(sendData.TrafficData));
            GetJTData(sendData, result =>
            {
                JTData? deviceRunData = result.Data;
                // Unlike most setters here, the reply id expected is 244, one more than the
                // request id 243, and the reply must be exactly two bytes ending in 1.
                if (deviceRunData is not null && SuccessData(result, deviceRunData) && deviceRunData.TrafficData![0] == 244 && deviceRunData.TrafficData!.Length == 2 && deviceRunData.TrafficData[1] == 1)
                {
                    NLogHelper.LogDebug("Success：" + BitConverter.ToString(result.Data.TrafficData));
                    ResultData<VirtualConnection?> dataInfo = new ResultData<VirtualConnection?>(result.Code, null, null, null, null)
                    {
                        Sn = result.Sn,
                        OriginalMessage = result.OriginalMessage
                    };
                    onResult?.Invoke(dataInfo);
                }
                else
                {
                    NLogHelper.LogDebug("Error：" + result.Message);
                    ResultData<VirtualConnection?> dataInfo = new ResultData<VirtualConnection?>(ResultDataCode.ERROR_REQUEST, null, null, null, null)
                    {
                        Sn = result.Sn,
                        OriginalMessage = result.OriginalMessage,
                        Data = null
                    };
                    onResult?.Invoke(dataInfo);
                }
            });
        }

        /// <summary>
        /// Uses GetJTudpData rather than GetJTData; the request id is 6 and the reply id is 7.
        /// </summary>
        public void GetSwitchingProtocol(Action<ResultData<SwitchingProtocol?>>? onResult)
        {
            JTData sendData = new JTData
            {
                TrafficData = new byte[] { 6 }
            };

            GetJTudpData(sendData, result =>
            {
                JTData? deviceRunData = result.Data;
                // SuccessData is given 1 as an extra argument before TrafficData[1] is read as the
                // protocol value.
                if (deviceRunData is not null && SuccessData(result, deviceRunData, 1) && deviceRunData.TrafficData![0] == 7)
                {
                    NLogHelper.LogDebug("Success：" + BitConverter.ToString(result.Data.TrafficData));
                    // Data is set directly from the second reply byte, so the protocol is always
                    // in the range 0 to 255.
                    ResultData<SwitchingProtocol?> dataInfo = new ResultData<SwitchingProtocol?>(result.Code, null, null, null, null)
                    {
                        Sn = result.Sn,
                        OriginalMessage = result.OriginalMessage,
                        Data = new SwitchingProtocol
                        {
                            Protocol = deviceRunData.TrafficData[1]
                        }
                    };
                    onResult?.Invoke(dataInfo);
                }
                else
                {
                    NLogHelper.LogDebug("Error：" + result.Message);
                    ResultData<SwitchingProtocol?> dataInfo = new ResultData<SwitchingProtocol?>(ResultDataCode.ERROR_REQUEST, null, null, null, null)
                    {
                        Sn = result.Sn,
                        OriginalMessage = result.OriginalMessage,
                        Data = null
                    };
                    onResult?.Invoke(dataInfo);
                }
            });
        }

        /// <summary>
        /// Sends two bytes through GetJTudpData: id 4 and the protocol value truncated to one byte;
        /// switchingProtocol must not be null.
        /// </summary>
        public void SetSwitchingProtocol(SwitchingProtocol? switchingProtocol, Action<ResultData<SwitchingProtocol?>>? onResult)
        {
            JTData sendData = new JTData
            {
                TrafficData = new byte[2]
            };
            sendData.TrafficData![0] = 4;
            sendData.TrafficData![1] = (byte)switchingProtocol!.Protocol;
            NLogHelper.LogDebug("Set SwitchingProtocol" + BitConverter.ToString(sendData.TrafficData));
            GetJTudpData(sendData, result =>
            {
                JTData? deviceRunData = result.Data;
                // Success requires exactly two reply bytes, 5 and 1; the reply id is one more than
                // the request id.
                if (deviceRunData is not null && SuccessData(result, deviceRunData) && deviceRunData.TrafficData![0] == 5 && deviceRunData.TrafficData!.Length == 2 && deviceRunData.TrafficData[1] == 1)
                {
                    NLogHelper.LogDebug("Success：" + BitConverter.ToString(result.Data.TrafficData));
                    ResultData<SwitchingProtocol?> dataInfo = new ResultData<SwitchingProtocol?>(result.Code, null, null, null, null)
                    {
                        Sn = result.Sn,
                        OriginalMessage = result.OriginalMessage
                    };
                    onResult?.Invoke(dataInfo);
                }
                else
                {
                    NLogHelper.LogDebug("Error：" + result.Message);
                    ResultData<SwitchingProtocol?> dataInfo = new ResultData<SwitchingProtocol?>(ResultDataCode.ERROR_REQUEST, null, null, null, null)
                    {
                        Sn = result.Sn,
                        OriginalMessage = result.OriginalMessage,
                        Data = null
                    };
                    onResult?.Invoke(dataInfo);
                }
            });
        }

        /// <summary>
        /// Sends four fixed bytes; after the id and length bytes the two trailing 1s complete the
        /// query, and the reply must echo the first three bytes.
        /// </summary>
        public void GetEncryption(Action<ResultData<Encryption?>>? onResult)
        {
            JTData sendData = new JTData
            {
                TrafficData = new byte[4]
            };
            //消息体id
            sendData.TrafficData![0] = 239;
            //消息体长度
            sendData.TrafficData![1] = 12;
            sendData.TrafficData![2] = 1;
            sendData.TrafficData![3] = 1;
            GetJTData(sendData, result =>
            {
                JTData? deviceRunData = result.Data;
                // The reply must be exactly four bytes starting 239, 12, 1; only the fourth byte
                // carries the value.
                if (deviceRunData is not null && SuccessData(result, deviceRunData) && deviceRunData.TrafficData!.Length == 4 && deviceRunData.TrafficData![0] == 239 && deviceRunData.TrafficData![1] == 12 && deviceRunData.TrafficData![2] == 1)
                {
                    NLogHelper.LogDebug("Success：" + BitConverter.ToString(result.Data.TrafficData));
                    ResultData<Encryption?> dataInfo = new ResultData<Encryption?>(result.Code, null, null, null, null)
                    {
                        Sn = result.Sn,
                        OriginalMessage = result.OriginalMessage
                    };
                    // Values above 1 are reduced by one before being reported, while 0 and 1 pass
                    // through. For example, 3 becomes 2, 2 becomes 1 and 1 stays 1, so reply
                    // values 1 and 2 both report as 1.
                    var packTrafficData= deviceRunData.TrafficData![3];
                    if (packTrafficData > 1) 
                    {
                        packTrafficData = (byte)(packTrafficData - 1);
                    }
                    dataInfo.Data = new Encryption { Encry = packTrafficData };
                    onResult?.Invoke(dataInfo);
                }
                else
                {
                    NLogHelper.LogDebug("Error：" + result.Message);
                    ResultData<Encryption?> dataInfo = new ResultData<Encryption?>(ResultDataCode.ERROR_REQUEST, null, null, null, null)
                    {
                        Sn = result.Sn,
                        OriginalMessage = result.OriginalMessage,
                        Data = null
                    };
                    onResult?.Invoke(dataInfo);
                }
            });
        }

        /// <summary>
        /// Builds a variable-length payload: 0x70, the Encry byte, 0x00, the UTF-8 password bytes
        /// (none when the password is null or empty), then 0x91 0x21 and an 8-byte new key field,
        /// then 0x91 0x21 and an 8-byte old key field. encryption must not be null.
        /// </summary>
        public void SetEncryption(Encryption? encryption, Action<ResultData<Encryption?>>? onResult)
        {
            List<byte> sendDataList = new List<byte> { 0x70, encryption!.Encry, 0x00 };
            // The password has no length byte of its own, so its size is implied by where the
            // following 0x91 0x21 marker sits.
            if (!String.IsNullOrEmpty(encryption!.Password)) sendDataList.AddRange(Encoding.UTF8.GetBytes(encryption!.Password));
            sendDataList.Add(0x91);
            sendDataList.Add(0x21);
            var keyBytes = string.IsNullOrEmpty(encryption!.PasswordKey)
                ? Array.Empty<byte>()
                : Encoding.UTF8.GetBytes(encryption.PasswordKey);

            // The key field is always exactly 8 bytes: shorter keys are zero-padded on the right,
            // and longer keys keep only their first 8 bytes. For example, "k1" becomes 6B 31
            // followed by six zero bytes.
            var paddedKeyBytes = new byte[8];
            if (keyBytes.Length < 8)
            {
                keyBytes.CopyTo(paddedKeyBytes, 0);
            }
            else
            {
                // Truncation counts UTF-8 bytes, not characters, so a multi-byte character that
                // crosses the 8-byte boundary is cut.
                Array.Copy(keyBytes, paddedKeyBytes, 8);
            }
            sendDataList.AddRange(paddedKeyBytes);

            sendDataList.Add(0x91);
            sendDataList.Add(0x21);
            var oldKeyBytes = string.IsNullOrEmpty(encryption!.OldPasswordKey)
                ? Array.Empty<byte>()
                : Encoding.UTF8.GetBytes(encryption!.OldPasswordKey);

            // The old key is padded or truncated to 8 bytes by the same rule as the new key.
            var oldPaddedKeyBytes = new byte[8];
            if (oldKeyBytes.Length < 8)
            {
                oldKeyBytes.CopyTo(oldPaddedKeyBytes, 0);
            }
            else
            {
                Array.Copy(oldKeyBytes, oldPaddedKeyBytes, 8);
            }
            sendDataList.AddRange(oldPaddedKeyBytes);
            JTData sendData = new JTData
            {
                TrafficData = sendDataList.ToArray()
            };
            GetJTData(sendData, result =>
            {
                JTData? deviceRunData = result.Data;
                // Success requires exactly two reply bytes, 113 and 1; the reply id is one more
                // than the 0x70 (112) request id.
                if (deviceRunData is not null && SuccessData(result, deviceRunData) && deviceRunData.TrafficData!.Length == 2 && deviceRunData.TrafficData![0] == 113 && deviceRunData.TrafficData![1] == 1)
                {
                    NLogHelper.LogDebug("Success：" + BitConverter.ToString(result.Data.TrafficData));
                    ResultData<Encryption?> dataInfo = new ResultData<Encryption?>(result.Code, null, null, null, null)
                    {
                        Sn = result.Sn,
                        OriginalMessage = result.OriginalMessage
                    };
                    onResult?.Invoke(dataInfo);
                }
                else
                {
                    NLogHelper.LogDebug("Error：" + result.Message);
                    // On failure Data still holds an Encryption whose Encry is the reply's second
                    // byte when the reply has at least two bytes, and 0 otherwise (including when
                    // there is no reply), so the caller can see the status byte the device
                    // returned.
                    ResultData<Encryption?> dataInfo = new ResultData<Encryption?>(ResultDataCode.ERROR_REQUEST, null, null, null, null)
                    {
                        Sn = result.Sn,
                        OriginalMessage = result.OriginalMessage,
                        Data = new Encryption
                        {
                            Encry = result.Data?.TrafficData?.Length > 1 ? result.Data!.TrafficData![1] : (byte)0,
                        }
                    };
                    onResult?.Invoke(dataInfo);
                }
            });
        }


        /// <summary>
        /// Queries through GetJTudpData with id 2 and expects reply id 3; the bytes after the id
        /// are parsed by PublicSdk.ByteArrayToObject.
        /// </summary>
        public void GetPublicSDK(Action<ResultData<PublicSdk?>>? onResult)
        {
            JTData sendData = new JTData
            {
                TrafficData = new byte[] { 2 }
            };

            GetJTudpData(sendData, result =>
            {
                JTData? deviceRunData = result.Data;
                if (deviceRunData is not null && SuccessData(result, deviceRunData) && deviceRunData.TrafficData![0] == 3)
                {
                    NLogHelper.LogDebug("Success：" + BitConverter.ToString(result.Data.TrafficData));
                    ResultData<PublicSdk?> dataInfo = new ResultData<PublicSdk?>(result.Code, null, null, null, null)
                    {
                        Sn = result.Sn,
                        OriginalMessage = result.OriginalMessage
                    };
                    byte[] buffer = new byte[deviceRunData.TrafficData.Length - 1];
                    Array.Copy(deviceRunData.TrafficData, 1, buffer, 0, buffer.Length);
                    dataInfo.Data = PublicSdk.ByteArrayToObject(buffer);
                    onResult?.Invoke(dataInfo);
                }
                else
                {
                    NLogHelper.LogDebug("Error：" + result.Message);
                    ResultData<PublicSdk?> dataInfo = new ResultData<PublicSdk?>(ResultDataCode.ERROR_REQUEST, null, null, null, null)
                    {
                        Sn = result.Sn,
                        OriginalMessage = result.OriginalMessage,
                        Data = null
                    };
                    onResult?.Invoke(dataInfo);
                }
            });
        }


        public void SetPublicSDK(PublicSdk? encryption, Action<ResultData<PublicSdk?>>? onResult)
        {
            JTData sendData = new JTData
            {
                TrafficData = new byte[8]
            };
            //消息体id
            sendData.TrafficData![0] = 0;
            sendData.TrafficData![1] = (byte)encryption!.IsClient;
            // IPAddress.Parse throws FormatException for text it cannot parse, before any request
            // is sent.
            var ipBytes = IPAddress.Parse(encryption!.IP).GetAddressBytes();

            // Only four-byte (IPv4) addresses fit the payload; an IPv6 address gives 16 bytes and
            // leads to the ArgumentException below, thrown to the caller synchronously rather than
            // reported through onResult.
            if (ipBytes.Length == 4)
            {
                sendData.TrafficData![2] = ipBytes[0];
                sendData.TrafficData![3] = ipBytes[1];
                sendData.TrafficData![4] = ipBytes[2];
                sendData.TrafficData![5] = ipBytes[3];
            }
            else
            {
                throw new ArgumentException("Invalid IP address format");
            }

            // The port is split into two bytes, so only its low 16 bits are sent.
            sendData.TrafficData![6] = (byte)(encryption.Port & 0xFF);
            sendData.TrafficData![7] = (byte)((encryption.Port >> 8) & 0xFF);
            GetJTudpData(sendData, result =>
            {
                JTData? deviceRunData = result.Data;
                // Success requires exactly two reply bytes, 1 and 1.
                if (deviceRunData is not null && SuccessData(result, deviceRunData) && deviceRunData.TrafficData!.Length == 2 && deviceRunData.TrafficData![0] == 1 && deviceRunData.TrafficData![1] == 1)
                {
                    NLogHelper.LogDebug("Success：" + BitConverter.ToString(result.Data.TrafficData));
                    ResultData<PublicSdk?> dataInfo = new ResultData<PublicSdk?>(result.Code, null, null, null, null)
                    {
                        Sn = result.Sn,
                        OriginalMessage = result.OriginalMessage
                    };
                    onResult?.Invoke(dataInfo);
                }
                else
                {
                    NLogHelper.LogDebug("Error：" + result.Message);
                    ResultData<PublicSdk?> dataInfo = new ResultData<PublicSdk?>(ResultDataCode.ERROR_REQUEST, null, null, null, null)
                    {
                        Sn = result.Sn,
                        OriginalMessage = result.OriginalMessage,
                        Data = null
                    };
                    onResult?.Invoke(dataInfo);
                }
            });
        }


        public void GetAllProgramContent(Action<ResultData<DeviceNowPlayItem?>>? onResult)
        {
            // Uses the InstructionCode-based constructor with an empty payload.
            JTData sendData = new JTData(InstructionCode.AllPlayIngContent, null, Array.Empty<byte>());

            GetJTData(sendData, result =>
            {
                JTData? DeviceRunData = result.Data;
                // SuccessData is given Index_Start_Content + 2, the offset at which the content
                // text starts, and the reply id must be 59.
                if (DeviceRunData is not null && SuccessData(result, DeviceRunData, Index_Start_Content + 2) && DeviceRunData.TrafficData![Index_Start_Content] == 59)
                {
                    // Byte 1 is the play id and every byte from offset 2 to the end is UTF-8 text.
                    // For example, the reply 59, 4, 'h', 'i' gives PlayId 4 and Content "hi".
                    DeviceNowPlayItem playItem = new DeviceNowPlayItem
                    {
                        PlayId = DeviceRunData.TrafficData![Index_Start_Content + 1],
                        Content = Encoding.UTF8.GetString(DeviceRunData.TrafficData, Index_Start_Content + 2, DeviceRunData.TrafficData.Length - (Index_Start_Content + 2))
                    };
                    SetResultInvoke<DeviceNowPlayItem>(result, onResult, playItem);
                }
                else
                {
                    SetResultInvoke<DeviceNowPlayItem>(result, onResult, null);
                }

            });
        }

        public void GetCurProgramContent(Action<ResultData<DeviceNowPlayItem?>>? onResult)
        {
            // Sends the single byte 45 and expects reply id 46.
            JTData sendData = new JTData
            {
                TrafficData = new byte[] { 45 }
            };

            GetJTData(sendData, result =>
            {
                JTData? DeviceRunData = result.Data;
                if (DeviceRunData is not null && SuccessData(result, DeviceRunData, Index_Start_Content) && DeviceRunData.TrafficData![Index_Start_Content] == 46)
                {
                    // The parsing reads fixed offsets up to 4, so a reply shorter than four bytes
                    // throws; the catch turns that into a null result.
                    try
                    {
                        //消息体为：消息ID(1byte)   + 站牌开关状态(1byte)  +响应流水号(1byte)  + 播放节目ID(1byte) + 节目内容
                        DeviceNowPlayItem playItem = new DeviceNowPlayItem();
                        playItem.IsOpen = DeviceRunData.TrafficData![Index_Start_Content + 1] == 1;
                        // Offset 2, the response serial number in the layout above, is skipped;
                        // the play id is at offset 3 and the text starts at offset 4.
                        playItem.PlayId = DeviceRunData.TrafficData![Index_Start_Content + 3];
                        playItem.Content = Encoding.UTF8.GetString(DeviceRunData.TrafficData, Index_Start_Content + 4, DeviceRunData.TrafficData.Length - (Index_Start_Content + 4));
                        SetResultInvoke<DeviceNowPlayItem>(result, onResult, playItem);
                    }
                    catch
                    {
                        SetResultInvoke<DeviceNowPlayItem>(result, onResult, null);
                    }
                }
                else
                {
                    SetResultInvoke<DeviceNowPlayItem>(result, onResult, null);
                }
            });
        }

        /// <summary>
        /// Writes a program in three dependent steps: name the file, send the content, then send
        /// the play list. Each step starts only from the previous step's callback, and the first
        /// failure reports false using that step's result.
        /// </summary>
        public void SetProgramContent(int id, string content, Action<ResultData<bool>>? onResult)
        {
            // The id is formatted with at least three digits: id 7 gives play007.lst, and id 1234
            // gives play1234.lst.
            string fileName = $"play{id:D3}.lst";
            JTData sendData = new JTData(InstructionCode.SetPlayProgramName, Encoding.UTF8.GetBytes(fileName), new byte[] { 0xFF, 0xFF });
            GetJTData(sendData, result =>
            {

                JTData? DeviceRunData = result.Data;
                // Step one succeeds only on reply id 18 with status byte 1.
                if (DeviceRunData is not null && SuccessData(result, DeviceRunData, Index_Start_Content + 1) && DeviceRunData.TrafficData![Index_Start_Content] == 18 && DeviceRunData.TrafficData![Index_Start_Content + 1] == 1)
                {
                    // Reassigns the captured sendData to the content message; the content is sent
                    // as UTF-8 bytes with the fixed trailer 01 00.
                    sendData = new JTData(InstructionCode.SetPlayProgramSend, Encoding.UTF8.GetBytes(content), new byte[] { 0x01, 0x00 });

                    GetJTData(sendData, res =>
                    {
                        JTData? DeviceRunData = res.Data;
                        // Step two succeeds only on reply id 249 with status byte 1, after which
                        // the play list step reports the final result.
                        if (DeviceRunData is not null && SuccessData(res, DeviceRunData, Index_Start_Content + 1) && DeviceRunData.TrafficData![Index_Start_Content] == 249 && DeviceRunData.TrafficData![Index_Start_Content + 1] == 1)
                        {
                            SetPlayListSend(id, onResult);
                        }
                        else
                        {
                            SetResultInvoke<bool>(res, onResult, false);
                        }

                    });
                }
                else
                {
                    SetResultInvoke<bool>(result, onResult, false);
                }

            });


        }


        /// <summary>
        /// Final step of SetProgramContent: sends the id as a single byte and reports true only
        /// when the reply is 28 followed by 1. The cast keeps only the low 8 bits, so id 256 is
        /// sent as 0 even though the file name used the full id.
        /// </summary>
        private void SetPlayListSend(int id, Action<ResultData<bool>>? onResult)
        {
            JTData sendData = new JTData(InstructionCode.SetPlayListSend, null, new byte[] { (byte)id });
            GetJTData(sendData, resInfo =>
            {
                JTData? DeviceRunData = resInfo.Data;
                if (DeviceRunData is not null && SuccessData(resInfo, DeviceRunData, Index_Start_Content + 1) && DeviceRunData.TrafficData![Index_Start_Content] == 28 && DeviceRunData.TrafficData![Index_Start_Content + 1] == 1)
                {
                    SetResultInvoke<bool>(resInfo, onResult, true);
                }
                else
                {
                    SetResultInvoke<bool>(resInfo, onResult, false);
                }

            });
        }

        /// <summary>
        /// Sends the id as one byte and reports true only on reply id 174 with status byte 1;
        /// SuccessData is called here without an offset argument, and byte 1 is read directly.
        /// </summary>
        public void RemovePlaylist(int id, Action<ResultData<bool>>? onResult)
        {
            JTData sendData = new JTData(InstructionCode.RemovePlaylist, null, new byte[] { (byte)id });
            GetJTData(sendData, result =>
            {
                JTData? DeviceRunData = result.Data;
                if (DeviceRunData is not null && SuccessData(result, DeviceRunData) && DeviceRunData.TrafficData![Index_Start_Content] == 174 && DeviceRunData.TrafficData![Index_Start_Content + 1] == 1)
                {
                    SetResultInvoke<bool>(result, onResult, true);
                }
                else
                {
                    SetResultInvoke<bool>(result, onResult, false);
                }
            });
        }
    }
}
