/*
 * Implements the patient-service interface, but every member, synchronous or async, throws
 * NotImplementedException as soon as it is called. No data is stored, looked up or changed. A
 * caller that resolves this type gets an exception rather than a patient, a list or a completed
 * task. The async members throw directly instead of returning a faulted task, so the exception
 * surfaces at the call itself and not at the await.
 */
using System;
using MelroTor.Persistence.Interfaces;
using System.Linq.Expressions;
using MelroTor.Data.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelbeLor.Services
{
    internal class ERPPatientService : IPatientService
    {
        public Task AddAsync(Patient entity)
        {
            throw new NotImplementedException();
        }

        public bool Any(Patient patient)
        {
            throw new NotImplementedException();
        }

        public Patient Get(string firstName, string lastName, DateTime birthDate)
        {
            throw new NotImplementedException();
        }

        public Patient Get(int id, string firstName, string lastName, DateTime birthDate)
        {
            throw new NotImplementedException();
        }

        public Task<List<Patient>> GetAllAsync(Expression<Func<Patient, bool>> exp = null)
        {
            throw new NotImplementedException();
        }

        public Task<Patient> GetAsync(Expression<Func<Patient, bool>> exp)
        {
            throw new NotImplementedException();
        }

        public Task RemoveAsync(Patient entity)
        {
            throw new NotImplementedException();
        }

        public Task UpdateAsync(Patient entity)
        {
            throw new NotImplementedException();
        }
    }
}
