// Stand-in for the Unity Test Framework: [UnityTest] makes a `public IEnumerator` method an NUnit test
// whose enumerator is stepped through the engine's frame loop, one EngineLoop.RunFrame() per
// `yield return null` (a yield instruction such as WaitForSeconds waits frames until it is done).
// [SetUp] and [TearDown] run around it as around any test.
using System.Collections;
using NUnit.Framework;
using NUnit.Framework.Interfaces;
using NUnit.Framework.Internal;
using NUnit.Framework.Internal.Builders;
using NUnit.Framework.Internal.Commands;

namespace UnityEngine.TestTools
{
	[System.AttributeUsage(System.AttributeTargets.Method)]
	public partial class UnityTestAttribute : NUnitAttribute, ISimpleTestBuilder, IImplyFixture, IWrapTestMethod
	{
		readonly NUnitTestCaseBuilder m_builder = new NUnitTestCaseBuilder();

		// NUnit accepts a non-void test only with an expected result; it is dropped again, since the
		// command below runs the method itself.
		public TestMethod BuildFrom(IMethodInfo method, Test suite)
		{
			TestCaseParameters parameters = new TestCaseParameters { ExpectedResult = new object() };
			TestMethod test = m_builder.BuildTestMethod(method, suite, parameters);
			parameters.HasExpectedResult = false;
			return test;
		}

		public TestCommand Wrap(TestCommand command) { return new EnumeratorCommand(command); }

		sealed class EnumeratorCommand : DelegatingTestCommand
		{
			public EnumeratorCommand(TestCommand inner) : base(inner) { }

			public override TestResult Execute(TestExecutionContext context)
			{
				TestMethod test = (TestMethod)Test;
				IEnumerator routine = (IEnumerator)test.Method.Invoke(context.TestObject, test.Arguments);
				EngineLoop.RunEnumerator(routine);
				context.CurrentResult.SetResult(ResultState.Success);
				return context.CurrentResult;
			}
		}
	}
}
