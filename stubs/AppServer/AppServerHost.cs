// Stand-in for the application server: a plain net.tcp host for the IKEd3evexWCF contract on
// 127.0.0.1. Each connection is one session with its own AppService; each request goes to the
// operation whose Action it names, and an exception inside it goes back as a fault.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Xml;
using KEd3evexBD.ServiceReference;

namespace AppServer
{
    public class AppServerHost(int port, string user, string password, string[] providers)
    {
        static readonly string Namespace = typeof(IKEd3evexWCF).GetCustomAttribute<ServiceContractAttribute>().Namespace;
        TcpListener listener;
        readonly List<TcpClient> connections = new List<TcpClient>();

        /// <summary>The port it listens on; a host started on port 0 takes a free one and keeps it.</summary>
        public int Port { get; private set; } = port;

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true }.Start(listener);
        }

        /// <summary>Stops listening and aborts every open connection, as a server that is stopped does.</summary>
        public void Stop()
        {
            listener.Stop();
            lock (connections)
            {
                connections.ForEach(c => c.Client.Close(0));
                connections.Clear();
            }
        }

        void Accept(object state)
        {
            try
            {
                while (true)
                {
                    TcpClient connection = ((TcpListener)state).AcceptTcpClient();
                    lock (connections)
                    {
                        connections.Add(connection);
                    }
                    new Thread(Serve) { IsBackground = true }.Start(connection);
                }
            }
            catch (SocketException)
            {
                // the listener was stopped
            }
        }

        void Serve(object state)
        {
            AppService service = new AppService(user, password, providers);
            MessageEncoder encoder = new BinaryMessageEncodingBindingElement().CreateMessageEncoderFactory().CreateSessionEncoder();
            BufferManager buffers = BufferManager.CreateBufferManager(1 << 20, 1 << 16);
            try
            {
                Stream stream = ((TcpClient)state).GetStream();
                // Preamble: version 00 01 00, mode 01 02, via 02 + size + URI, encoding 03 08, end 0C.
                for (int record = stream.ReadByte(); record != 0x0C; record = stream.ReadByte())
                {
                    // Any record other than these four ends the session by closing the connection
                    // with nothing sent back, and the version bytes are read without being
                    // checked; a WCF net.tcp listener answers an unsupported or unexpected record
                    // with a fault record before it closes.
                    if (record == 0x00) stream.ReadExactly(new byte[2]);
                    else if (record == 0x01 || record == 0x03) stream.ReadByte();
                    else if (record == 0x02) stream.ReadExactly(new byte[ReadSize(stream)]);
                    else return;
                }
                stream.WriteByte(0x0B);
                int type;
                while ((type = stream.ReadByte()) == 0x06)
                {
                    // The envelope size is taken as sent, with no upper bound, so any message is
                    // read whole; a WCF NetTcpBinding refuses one larger than its
                    // MaxReceivedMessageSize, which is 65536 bytes by default.
                    int size = ReadSize(stream);
                    byte[] buffer = buffers.TakeBuffer(size);
                    stream.ReadExactly(buffer, 0, size);
                    ArraySegment<byte> reply = encoder.WriteMessage(Dispatch(service, encoder.ReadMessage(new ArraySegment<byte>(buffer, 0, size), buffers)), int.MaxValue, buffers);
                    stream.WriteByte(0x06);
                    for (uint rest = (uint)reply.Count; ; rest >>= 7)
                    {
                        stream.WriteByte((byte)(rest < 0x80 ? rest : (rest & 0x7F) | 0x80));
                        if (rest < 0x80) break;
                    }
                    stream.Write(reply.Array, reply.Offset, reply.Count);
                    buffers.ReturnBuffer(reply.Array);
                }
                if (type == 0x07) stream.WriteByte(0x07);
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                // the connection was closed, or aborted by Stop
            }
            finally
            {
                lock (connections)
                {
                    connections.Remove((TcpClient)state);
                }
                ((TcpClient)state).Close();
            }
        }

        static int ReadSize(Stream stream)
        {
            int size = 0;
            for (int shift = 0, b = 0x80; (b & 0x80) != 0; shift += 7)
            {
                b = stream.ReadByte();
                if (b < 0) throw new IOException("connection closed");
                size |= (b & 0x7F) << shift;
            }
            return size;
        }

        static Message Dispatch(AppService service, Message request)
        {
            MethodInfo operation = typeof(IKEd3evexWCF).GetMethods().First(m => m.GetCustomAttribute<OperationContractAttribute>().Action == request.Headers.Action);
            Type[] knownTypes = operation.GetCustomAttributes<ServiceKnownTypeAttribute>().Select(k => k.Type).ToArray();
            ParameterInfo[] parameters = operation.GetParameters();
            object[] args = new object[parameters.Length];
            XmlDictionaryReader body = request.GetReaderAtBodyContents();
            body.ReadStartElement(operation.Name, Namespace);
            foreach (ParameterInfo parameter in parameters.Where(p => !p.IsOut))
            {
                args[parameter.Position] = Serializer(parameter.ParameterType, parameter.Name, knownTypes).ReadObject(body);
            }
            Console.WriteLine(operation.Name + "(" + string.Join(", ", parameters.Where(p => !p.IsOut).Select(p => Show(args[p.Position]))) + ")");
            Message reply;
            try
            {
                object result = operation.Invoke(service, args);
                reply = Message.CreateMessage(request.Version, operation.GetCustomAttribute<OperationContractAttribute>().ReplyAction, new Body(writer =>
                {
                    writer.WriteStartElement(operation.Name + "Response", Namespace);
                    if (operation.ReturnType != typeof(void))
                    {
                        Serializer(operation.ReturnType, operation.Name + "Result", knownTypes).WriteObject(writer, result);
                    }
                    foreach (ParameterInfo parameter in parameters.Where(p => p.ParameterType.IsByRef))
                    {
                        Serializer(parameter.ParameterType, parameter.Name, knownTypes).WriteObject(writer, args[parameter.Position]);
                    }
                    writer.WriteEndElement();
                }));
            }
            catch (TargetInvocationException e)
            {
                // The fault carries the service exception's own message under the Sender code;
                // WCF, unless IncludeExceptionDetailInFaults is turned on, sends a generic
                // internal-error fault that hides that message.
                reply = Message.CreateMessage(request.Version, new FaultCode("Sender"), e.InnerException.Message, "http://www.w3.org/2005/08/addressing/soap/fault");
            }
            reply.Headers.RelatesTo = request.Headers.MessageId;
            return reply;
        }

        static DataContractSerializer Serializer(Type type, string name, Type[] knownTypes)
        {
            return new DataContractSerializer(type.IsByRef ? type.GetElementType() : type, name, Namespace, knownTypes);
        }

        static string Show(object value)
        {
            return value is object[] array ? "{" + string.Join(", ", array.Select(Show)) + "}" : Convert.ToString(value);
        }

        class Body(Action<XmlDictionaryWriter> write) : BodyWriter(true)
        {
            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                write(writer);
            }
        }
    }
}
