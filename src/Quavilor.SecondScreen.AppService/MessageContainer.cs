/*
 * Turns a method call into a key-value message and turns such a message back into a call on a
 * registered object. The sending side builds a "MethodName" entry plus one "Parameter" + index
 * entry per argument, copies it with ToValueSet and reads the reply with ParseResponseMessage. The
 * receiving side picks the target object and method by name, rebuilds Parameters, and then
 * InvokeMethodReturnValueSet runs the method through reflection and wraps the result under
 * "return".
 */
using Quavilor.SecondScreen.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Windows.Foundation.Collections;

namespace Quavilor.SecondScreen.AppService
{
    public class MessageContainer
    {
        /// <summary>
        /// IPropertySet
        /// </summary>
        public IPropertySet Message { get; private set; }

        /// <summary>
        /// MethodName
        /// </summary>
        public string MethodName { get; private set; }

        /// <summary>
        /// Parameter - Be careful. index starts from 0. 
        /// </summary>
        public object[] Parameters { get; private set; }

        /// <summary>
        /// Parameter Prefix - parameter name is defined with "Prefix + index" 
        /// </summary>
        private readonly string ParameterKeyPrefix = "Parameter";

        /// <summary>
        /// MehtodName Key
        /// </summary>
        private readonly string MethodNameKey = "MethodName";

        /// <summary>
        /// ReturnValue Key
        /// </summary>
        private readonly string ReturnKey = "return";

        /// <summary>
        /// MethodInfo
        /// </summary>
        private MethodInfo methodInfo;

        /// <summary>
        /// Selected Instance
        /// </summary>
        private object selectedInstance;

        /// <summary>
        /// Return type
        /// </summary>
        private Type returnType;

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="message"></param>
        public MessageContainer(IPropertySet message, List<object> instances)
        {
            this.Message = message;
            // If there is no "MethodName" entry, the default pair gives a null name, no method
            // matches it, and the call ends at the "Selected instance is null" log with a null
            // result.
            this.MethodName = message.LastOrDefault(x => x.Key.Equals(MethodNameKey)).Value as string;
            // Instances are tried in list order and the first one with a matching method wins, so
            // an object registered earlier shadows later ones that share the name.
            foreach (object instance in instances)
            {
                methodInfo = FindInvocableMethod(instance.GetType(), MethodName);
                if (methodInfo != null)
                {
                    this.selectedInstance = instance;
                    this.returnType = methodInfo.ReturnType;
                    this.Parameters = GetParameters(message, methodInfo.GetParameters());

                    break;
                }
            }
        }

        /// <summary>
        /// Finds a public instance method, or an interface method implemented by the type, with the given name.
        /// </summary>
        private static MethodInfo FindInvocableMethod(Type type, string name)
        {
            // Only the name is compared, so for an overloaded name the first overload that
            // GetMethods returns is used, whatever its parameter count.
            MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(x => x.Name.Equals(name));
            if (method != null)
            {
                return method;
            }

            // Explicit interface implementations are not public on the class and are missed above.
            // The interface map lists each interface method at the same index as the class method
            // that implements it.
            foreach (Type interfaceType in type.GetInterfaces())
            {
                InterfaceMapping map = type.GetInterfaceMap(interfaceType);
                for (int i = 0; i < map.InterfaceMethods.Length; i++)
                {
                    if (map.InterfaceMethods[i].Name.Equals(name))
                    {
                        return map.TargetMethods[i];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="methodName"></param>
        /// <param name="parameters"></param>
        public MessageContainer(string methodName, params object[] parameters)
        {
            this.MethodName = methodName;
            this.Parameters = parameters;
            this.Message = CreateMessage(methodName, parameters);
        }

        /// <summary>
        /// Create Message from MethodName and Parameters.
        /// </summary>
        /// <param name="methodName"></param>
        /// <param name="parameters"></param>
        private IPropertySet CreateMessage(string methodName, object[] parameters)
        {
            // If an Add throws, the exception is only logged and the set is returned with the
            // entries added so far.
            ValueSet returnValue = new ValueSet();
            try
            {
                // 메서드 이름 설정
                returnValue.Add(MethodNameKey, methodName);
                // 매개 변수 설정
                if (parameters != null)
                {
                    for (int i = 0; i < parameters.Length; i++)
                    {
                        // For example, "ChangeResolution" with (1920, 1080) gives MethodName,
                        // Parameter0 = 1920 and Parameter1 = 1080, while a null array leaves just
                        // the name.
                        returnValue.Add(ParameterKeyPrefix + i.ToString(), parameters[i]);
                    }
                }
            }
            catch (Exception ex)
            {
				Log.Write($"Exception : {ex}");
            }

            return returnValue;
        }

        /// <summary>
        /// Convert IPropertySet to ValueSet
        /// </summary>
        /// <returns></returns>
        public ValueSet ToValueSet()
        {
            // Message is typed as IPropertySet, so its pairs are copied into a new ValueSet, the
            // type that sending requires.
            ValueSet valueSet = new ValueSet();
            foreach (var item in Message)
            {
                valueSet.Add(item);
            }

            return valueSet;
        }

        /// <summary>
        /// Invoke Method.
        /// </summary>
        /// <returns></returns>
        private object InvokeMethod()
        {
            object returnValue = null;
            try
            {
                if (selectedInstance != null)
                {
                    if (methodInfo != null)
                    {
                        // void return type does not return result.
                        if (returnType == typeof(void))
                        {
                            // A void method is started on the thread pool and not awaited, so the
                            // reply carries null and is sent before the method finishes. Any
                            // exception it throws reaches only this continuation's log, not the
                            // catch below.
                            Task.Run(() => { returnValue = methodInfo?.Invoke(selectedInstance, Parameters); })
                                .ContinueWith(task => Log.Write($"Exception : {task.Exception}"), TaskContinuationOptions.OnlyOnFaulted);
                        }
                        else
                        {
                            returnValue = methodInfo?.Invoke(selectedInstance, Parameters);
                        }
                    }
                }
                else
                {
                    // selectedInstance and methodInfo are set together, so this branch also covers
                    // a method name that matched nothing.
                    Log.Write("Selected instance is null.");
                }
            }
            catch (Exception ex)
            {
				Log.Write($"Exception : {ex}");
            }

            return returnValue;
        }

        /// <summary>
        /// Invoke Method and create returnValueSet.
        /// </summary>
        /// <returns></returns>
        public ValueSet InvokeMethodReturnValueSet()
        {
            ValueSet returnValueSet = new ValueSet();
            object returnValue = InvokeMethod();
            returnValueSet.Add(ReturnKey, returnValue);

            return returnValueSet;
        }

        /// <summary>
        /// Convert responseMessage to T type data.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="responseMessage"></param>
        /// <returns></returns>
        public T ParseResponseMessage<T>(IPropertySet responseMessage, T defaultReturnValue)
        {
            T returnValue = defaultReturnValue;
            object obj = null;

            // When responseMessage is null, obj stays null and both branches are skipped. A
            // missing "return" key is logged. In either case defaultReturnValue is returned.
            if (responseMessage != null && !responseMessage.TryGetValue(ReturnKey, out obj))
            {
                Log.Write("Return value is null.");
            }
            else if (obj != null)
            {
                // The cast unboxes, so T must match the stored type exactly: a bool read as bool
                // works, but an int read as long throws InvalidCastException to the caller.
                returnValue = (T)obj;
            }

            return returnValue;
        }

        private object[] GetParameters(IPropertySet message, ParameterInfo[] parameterInfos)
        {
            try
            {
                if (Parameters == null)
                {
                    // For a parameterless method, Parameters stays null and the loop does not run,
                    // so the method is invoked with no arguments.
                    if (parameterInfos.Length > 0)
                    {
                        Parameters = new object[parameterInfos.Length];
                    }

                    for (int i = 0; i < parameterInfos.Length; i++)
                    {
                        // A missing "Parameter" + i entry yields null rather than an error. For
                        // example, a two-parameter method that receives only Parameter0 gets
                        // [value, null].
                        Parameters[i] = message.FirstOrDefault(x => x.Key.Equals(ParameterKeyPrefix + i.ToString())).Value;
                    }
                }
            }
            catch (Exception ex)
            {
				Log.Write($"Exception : {ex}");
            }

            return Parameters;
        }
    }
}
