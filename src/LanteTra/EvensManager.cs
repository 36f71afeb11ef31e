/*
 * Routes named game events to one handler each: RegisterHandler replaces any earlier handler for
 * the same name, and RiceEvent calls it with the parameter dictionary, reporting a thrown
 * exception through DevTools with its stack trace and logging a warning when no handler is
 * registered.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LanteTra.Develop;


namespace LanteTra
{
	public class EvensManager
	{

		static Dictionary<string,Action<Dictionary<string,object>>> handlers;

		static EvensManager ()
		{
			handlers = new Dictionary<string, Action<Dictionary<string, object>>>(50);
		}

		public static void RegisterHandler (string eventName, Action<Dictionary<string, object>> handler)
		{
			handlers [eventName] = handler;
		}

		public static void RiceEvent (string eventName, Dictionary<string, object> param)
		{
			if(handlers.ContainsKey(eventName))
			{
				try{
					handlers[eventName](param);
				}catch(Exception e)
				{
					DevTools.Report(typeof(EvensManager)+" >> Исключение при обработке события'"+eventName+"' -> "+e.Message,e.StackTrace,ReportLevel.error);
				}
			}else
			Debug.LogWarning(typeof(EvensManager)+" >> Отсутсвует обработчик для события '"+eventName+"'");
		}
	}
}
