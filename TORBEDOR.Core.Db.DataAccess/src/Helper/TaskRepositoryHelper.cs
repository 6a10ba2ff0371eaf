/*
 * Creates task records in the task database. Input data, given as a DataTable or a string, becomes
 * an XML string. The priority is taken from the task type's stored default when one is set. The
 * task is then written through TaskRepository, but only after RepositoryAvailableCheck reports the
 * database reachable. The DataTable overload serializes first and hands off to the string
 * overload, so both share the same defaulting and checks. The public methods log any exception
 * before rethrowing it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using TORBEDOR.Core.Db.DataAccess.Repositories;
using TORBEDOR.Logging;

namespace TORBEDOR.Core.Db.DataAccess.Helper
{
    public class TaskRepositoryHelper
    {
        /// <summary>
        /// Helps creating a new Task in a database
        /// </summary>
        /// <param name="connectionString">Task connectionstring.</param>
        /// <param name="tasktype">Task process type (tasktype).</param>
        /// <param name="source">Task source</param>
        /// <param name="processorId">Processor Id</param>
        /// <param name="taskStatusId">The task status</param>
        /// <param name="inputData">Input data for the task.</param>
        public void CreateTask(string connectionString, int tasktype, string source, int processorId,
            int taskStatusId, string diversity,  DataTable inputData, short taskPrio, bool redoable,
            bool checkDiversity, DateTime executionDateTime = default(DateTime))
        {
            try
            {
                // A null table yields an empty string, so the task is still created, with empty
                // input data.
                string serializedDataTable = SerializeDataTable(inputData);
                CreateTask(connectionString, tasktype, source, processorId, taskStatusId, diversity,
                    serializedDataTable, taskPrio, redoable, checkDiversity, executionDateTime);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
                throw ex;
            }
           
        }

        /// <summary>
        /// Helps creating a new Task in a database
        /// </summary>
        /// <param name="connectionString">Task connectionstring.</param>
        /// <param name="tasktype">Task process type (tasktype).</param>
        /// <param name="source">Task source</param>
        /// <param name="processorId">Processor Id</param>
        /// <param name="taskStatusId">The task status</param>
        /// <param name="diversity">The diversity of the task</param>
        /// <param name="inputDataString">input data as a string.</param>
        public void CreateTask(string connectionString, int tasktype, string source, int processorId, 
            int taskStatusId, string diversity,  string inputDataString, short taskPrio, bool redoable,
            bool checkDiversity, DateTime executionDateTime = default(DateTime))
        {
            try
            {
                // An omitted executionDateTime arrives as default(DateTime), which equals
                // DateTime.MinValue, so such tasks are stamped with the current local time.
                if (executionDateTime == DateTime.MinValue)
                {
                    executionDateTime = DateTime.Now;
                }
                // The priority lookup opens its own repository on the same connection string and
                // runs before the availability check below.
                short prio = GetPriorityForTask(tasktype, taskPrio, connectionString);

                RepositoryAvailableCheck repoCheck = new RepositoryAvailableCheck(connectionString);

                if (repoCheck.CheckIfAvailableRepository())
                {
                    TaskRepository tr = new TaskRepository(connectionString);
                    // The repository method takes processorId before source, unlike this method's
                    // parameter order, and receives the resolved prio rather than the caller's
                    // taskPrio.
                    tr.CreateTask(tasktype, processorId, source, executionDateTime, taskStatusId,
                        inputDataString, prio, 0, diversity, redoable, checkDiversity);
                    
                    
                    LogHelper.Debug("Task was created successfully");
                }
                else
                {
                    // This is thrown inside the try, so the catch below logs it before it reaches
                    // the caller.
                    throw new Exception("Database connection string is not valid or the server is not available.");
                }

            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
                throw ex;

            }
        }

        /// <summary>
        /// Serializes a dictionary to a xml string.
        /// </summary>
        /// <param name="inputData"></param>
        /// <returns></returns>
        private string SerializeDictionary(Dictionary<string, string> inputData)
        {
            try
            {
                // Each entry becomes a child element named by its key under an inputData root; for
                // example {"a":"1"} gives <inputData><a>1</a></inputData>. A key that is not a
                // valid XML name throws, and the general catch logs and rethrows it.
                var serializedDict = new XElement("inputData",
                    from kv in inputData
                    select new XElement(kv.Key, kv.Value));
               
                return serializedDict.ToString();

            }
            catch (ArgumentNullException)
            {
                // Reached when inputData is null, because the query's Select rejects a null
                // source; the caller then gets an empty input string.
                LogHelper.Info("Creating Task without InputData!");
                return "";
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
                throw ex;
            }
        }
        /// <summary>
        /// Serialize the DataTable to a XML string
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        private string SerializeDataTable(DataTable table)
        {
            if (table == null)
            {
                return "";
            }
            //fails otherwise
            if (string.IsNullOrEmpty(table.TableName))
            {
                // The serializer rejects an unnamed table, so a fixed name is assigned; this
                // changes the caller's table object as well.
                table.TableName = "TaskInputData";
            }

            try
            {
                // DataTable implements IXmlSerializable, so the output carries the table's schema
                // along with its rows.
                XmlSerializer xmlSer = new XmlSerializer(typeof(DataTable));
                using (StringWriter sww = new StringWriter())
                {
                    xmlSer.Serialize(sww, table);
                    return sww.ToString();
                }

            }
            catch (Exception ex)
            {
                LogHelper.Error(string.Format("Error serializing input data: {0}", ex));
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
          
        }

        private short GetPriorityForTask(int taskTypeID, short taskPriority, string connectionString)
        {
            try
            {

                TaskTypeRepository ttrepo = new TaskTypeRepository(connectionString);

                int? taskPrio = ttrepo.GetTaskTypeDefaultPriority(taskTypeID);
                // A missing or zero default falls back to the caller's value. For example, a null
                // default with taskPriority 5 gives 5, while a stored default of 3 gives 3
                // whatever the caller passed.
                if (!taskPrio.HasValue || taskPrio.Value == 0)
                {
                    return taskPriority;
                }
                // A stored default outside the short range makes Convert.ToInt16 throw
                // OverflowException, which lands in the general catch below.
                return Convert.ToInt16(taskPrio.Value);


            }
            catch (InvalidOperationException ex)
            {
                // Each catch replaces the original exception with a plain Exception, so the
                // original type and stack survive only in the log.
                LogHelper.Error("Please check if your database contains all necessary data!");
                LogHelper.Error(ex.ToString());
                throw new Exception("Please check if your database contains all necessary data!");
            }
            catch (ArgumentException ex)
            {
                LogHelper.Error(ex.Message);
                LogHelper.Error(ex.ToString());
                // Only the message of the ArgumentException is passed on to the caller.
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                LogHelper.Error(
                    "An unexpected error occured getting the priority for the task! You might want to check your Tasktype Prio Column");
                LogHelper.Error(ex.ToString());
                throw new Exception(
                    "An unexpected error occured getting the priority for the task! You might want to check your Tasktype Prio Column");
            }
        }
    }
}
