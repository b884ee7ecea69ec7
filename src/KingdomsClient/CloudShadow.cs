/*
 * Scatters a grid of flattened cloud-shadow objects over the realm and drifts them each frame.
 * When shadows are enabled and the grid has size, the constructor instantiates one random prefab
 * per grid cell. Each gets a random rotation, scale and jitter inside its cell, and the
 * constructor then shrinks the wrap width. FrameStep moves every cloud by a shared velocity and
 * recycles it to the left once it passes that width. It also shifts the cloud's drawn z by camera
 * zoom. Destroy removes the objects.
 */
using System;
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class CloudShadow
    {
        /// <summary>
        /// Every cloud sits at this local height, both when placed and when recycled.
        /// </summary>
        private const float m_height = 10.0f;
        #region variables

        private readonly List<Cloud> m_clouds = new List<Cloud>();
     
        
        private Vector3 m_sizeWorld;


        #endregion

        private readonly ClientRealm m_realm;

        /// <summary>
        /// m_y keeps the grid row, so a recycled cloud reappears in the same z band.
        /// </summary>
        private class Cloud
        {
            public GameObject m_go;
            public Vector3 m_pos;
            public int m_y;
        }

        public CloudShadow(ClientRealm realm, Transform parent)
        {
            // If cloud shadows are disabled, or the width or height is zero, no clouds are
            // created. In that case m_realm stays null and FrameStep does nothing because the
            // list is empty.
            if (Client.PlatformQualitySettings.CloudShadows == true && ClientRealm.ClientCloudShadowSettings.CloudWidth > 0 && ClientRealm.ClientCloudShadowSettings.CloudHeight > 0)
            {
                m_realm = realm;
                var cellGrid = realm.ClientRealmState.RegionGrid as ClientRegionGrid;
                // The placement area spans four regions in x and two in z. With WorldRegionSizeX
                // 100 and CloudWidth 4, widthStep is 100.
                m_sizeWorld = new Vector3(cellGrid.WorldRegionSizeX*4.0f, 0.0f, cellGrid.WorldRegionSizeY*2.0f);

                var widthStep = m_sizeWorld.x/ClientRealm.ClientCloudShadowSettings.CloudWidth;
                var heightStep = m_sizeWorld.z/ClientRealm.ClientCloudShadowSettings.CloudHeight;

                for (var y = 0; y < ClientRealm.ClientCloudShadowSettings.CloudHeight; ++y)
                {
                    for (var x = 0; x < ClientRealm.ClientCloudShadowSettings.CloudWidth; ++x)
                    {
                        var cloud = new Cloud();

                        GameObject[] cloudShadowModels = ClientRealm.ClientCloudShadowSettings.CloudShadowModels;

                        cloud.m_go =
                            UnityEngine.Object.Instantiate(cloudShadowModels[UnityEngine.Random.Range(0, cloudShadowModels.Length)]);
                        cloud.m_go.transform.parent = parent;
                        cloud.m_go.name = cloud.m_go.name + " " + x + " " + y;
                        cloud.m_y = y;

                        // A cloud in column x lands at 25%-50% of its column's width, and one in
                        // row y at 15%-70% of its row's height. Column 1 with widthStep 100 lands
                        // between 125 and 150.
                        cloud.m_pos = new Vector3(
                            UnityEngine.Random.Range(widthStep*x + widthStep*0.25f, widthStep*x + widthStep*0.5f),
                            m_height,
                            UnityEngine.Random.Range(heightStep*y + heightStep*0.15f, heightStep*y + heightStep*0.7f));

                        cloud.m_go.transform.localRotation = Quaternion.Euler(0, UnityEngine.Random.Range(-ClientRealm.ClientCloudShadowSettings.RangAngle,
                                ClientRealm.ClientCloudShadowSettings.RangAngle),0);

                        cloud.m_go.transform.localPosition = cloud.m_pos;
                        // A y scale of 0 flattens the model; x and z are random within the
                        // settings' range and then scaled by 0.9.
                        cloud.m_go.transform.localScale = new Vector3(
                            UnityEngine.Random.Range(ClientRealm.ClientCloudShadowSettings.CloudShadowScaleMin.x,
                                ClientRealm.ClientCloudShadowSettings.CloudShadowScaleMax.x),
                            0.0f,
                            UnityEngine.Random.Range(ClientRealm.ClientCloudShadowSettings.CloudShadowScaleMin.z,
                                ClientRealm.ClientCloudShadowSettings.CloudShadowScaleMax.z))*0.9f;

                        m_clouds.Add(cloud);
                    }
                }

                // After placement the x extent is reduced to three regions, and FrameStep uses
                // this value as the wrap edge. With a region size of 100, clouds recycle once x
                // passes 800.
                m_sizeWorld = new Vector3(cellGrid.WorldRegionSizeX*3.0f, 0.0f, cellGrid.WorldRegionSizeY*2.0f);
            }
        }

        public void Destroy()
        {
            foreach (Cloud cloud in m_clouds)
            {
                UnityEngine.Object.Destroy(cloud.m_go);
            }
            m_clouds.Clear();
        }

        public void FrameStep()
        {
            for (var i = 0; i < m_clouds.Count; ++i)
            {
                var cloud = m_clouds[i];

                cloud.m_pos += UnityEngine.Time.deltaTime*ClientRealm.ClientCloudShadowSettings.CloudShadowVelocity;
                // Only the +x edge is checked, so a cloud is recycled only when its motion carries
                // it past that edge. It then reappears at x -250 with a new rotation and scale.
                if (cloud.m_pos.x > m_sizeWorld.x + 500.0f)
                {
                    // The z extent is still two regions, as at placement, so the recycled cloud
                    // stays within its original row band.
                    var heightStep = m_sizeWorld.z/ClientRealm.ClientCloudShadowSettings.CloudHeight;
                    cloud.m_pos = new Vector3(-250.0f, m_height, UnityEngine.Random.Range(heightStep*cloud.m_y + heightStep*0.15f, heightStep*cloud.m_y + heightStep*0.7f));
                    cloud.m_go.transform.localPosition = cloud.m_pos;
                    cloud.m_go.transform.localRotation =  Quaternion.Euler(0, UnityEngine.Random.Range(-ClientRealm.ClientCloudShadowSettings.RangAngle,
                                ClientRealm.ClientCloudShadowSettings.RangAngle),0);
                    cloud.m_go.transform.localScale =
                        new Vector3(
                            UnityEngine.Random.Range(ClientRealm.ClientCloudShadowSettings.CloudShadowScaleMin.x,
                                ClientRealm.ClientCloudShadowSettings.CloudShadowScaleMax.x),
                            0.0f,
                            UnityEngine.Random.Range(ClientRealm.ClientCloudShadowSettings.CloudShadowScaleMin.z,
                                ClientRealm.ClientCloudShadowSettings.CloudShadowScaleMax.z)) * 0.9f;
                }
                // The zoom shift is applied only to the drawn position, not to m_pos, so it does
                // not build up over frames. Zoom 0.5 with z scale 2 shifts the cloud by 8 units.
                cloud.m_go.transform.localPosition = new Vector3(cloud.m_pos.x, cloud.m_pos.y, cloud.m_pos.z + (m_realm.ClientRealmState.CameraNormalisedZoom * (32.0f / cloud.m_go.transform.localScale.z)));
            }
        }
    }
}
